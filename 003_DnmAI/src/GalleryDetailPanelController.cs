/*
 * Shows one gallery entry as a card at its maximum level, lets the player step through its rarity
 * grades, and turns collected fragments plus gold into a real card. OnShow resolves the entry and
 * builds refCard, and UpdateInfo fills every label from the two. A materialize click runs
 * MaterializeHandler's checks, then the effect, then GalleryModule.MaterializeCard when the effect
 * ends. The module replies through MaterializeResopnseEvent, which is subscribed in OnShow and
 * removed in OnHide, and the reply opens the confirm panel. Clicks stay disabled through
 * UIHelper.UseClick from the start of the effect until that reply arrives.
 */
using UnityEngine;
using System.Collections;
using Galnevia.Common;

public class GalleryDetailPanelController : CardDetail<BaseCard> 
{
	public UIButton btnSlideLeft;
	
	public UIButton btnSlideRight;
	public UIButton btnMaterialize;
	public UILabel labelMoney;
	public UILabel labelScrap;
	public UILabel labelDescribe;
	public GameObject objMaterlize;
	public UIScrollView scrollView;
	public UITable tableView;
	private IIIUSTRATIONS gallery;
	/// <summary>
	/// Rarity step currently previewed, starting at 1. SlideRight and SlideLeft change it by one
	/// only when refCard's rarity actually changed, and UpdateRareButton reads it.
	/// </summary>
	private int currentViewIndex = 1;
		
	public override string Title
	{
		get
		{
			return ConstDataUtil.GetUIText(580);
		}
	}
		
	/// <summary>
	/// Shows or hides the whole chemistry button GameObject; the getter reports its own active
	/// flag, not the hierarchy's.
	/// </summary>
	public bool UseChemistryBtn
	{
		get
		{
			return btnChemistry.gameObject.activeSelf;
		}
		set
		{
			btnChemistry.gameObject.SetActive(value);
		}
	}
	
	protected override void Awake ()
	{
		base.Awake();
		UIEventListener.Get(btnMaterialize.gameObject).onClick += MaterializeHandler;
		UIEventListener.Get(spriteActorAction.gameObject).onClick += ChangeActionHandler;
		UIEventListener.Get(btnSlideRight.gameObject).onClick += SlideRight;
		UIEventListener.Get(btnSlideLeft.gameObject).onClick += SlideLeft;
		// Press and drag are assigned with '=' rather than added, so they replace any handler
		// already set on that listener, while the click handler on the same sprite is added.
		UIEventListener.Get(spriteActorAction.gameObject).onPress = PressHandler;
		UIEventListener.Get(spriteActorAction.gameObject).onDrag = DragHandler;
		UIEventListener.Get(btnChemistry.gameObject).onClick += ChemistryHandler;
		UIEventListener.Get(btnHelp.gameObject).onClick += HelpHandler;
		UIEventListener.Get(attributeSwitchButton.gameObject).onClick += OnAttributeSwitchHandler;
		UIEventListener.Get(ButtonMaterializeConfirm.gameObject).onClick += MaterializeConfirmHandler;
	}
		
	/// <summary>
	/// Checks run in order: card storage full, too few fragments, too little gold, then no fragment
	/// cost at all, which returns without a message. Only when all pass does the effect start.
	/// </summary>
	private void MaterializeHandler(GameObject go)
	{
		if(ModuleBase<CardModule>.Instance.IsFull)
		{
			DNMTools.ShowCardFullMessage();
			return;
		}
		// A negative fragment count, which the grid cells treat as not yet discovered, is clamped
		// to 0 before it is compared with the requirement.
		int curScrap = Mathf.Max(ModuleBase<GalleryModule>.Instance.GetFragmentByGalleryID(gallery.n_ID),0);
		if(curScrap < gallery.n_SCRAP)
		{
			DNMTools.ShowMessage(2050);
			return;
		}
		if(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold < gallery.n_MONEY)
		{
			DNMTools.ShowMessage(2052);
			return;
		}
		if(gallery.n_SCRAP == 0)
		{
			return;
		}
		PlayMaterialiazeEffect();
	}
	
	private void SlideRight(GameObject go)
	{
		Debug.Log("Right");
		Actor3DAvatar avatar = actorLoader.Content;        
        // Nothing changes unless the avatar is loaded and UpgradeRare reports success, so
        // currentViewIndex stays in step with the card's real rarity.
        if(avatar != null && refCard.UpgradeRare())
        {
			currentViewIndex++;
			// The avatar's grade is set to the new rarity only when n_TEXTURES is -1; otherwise
			// only the labels are refreshed.
			if(refCard.Data.n_TEXTURES == -1)
			{
            	avatar.Grade = refCard.Rare;
			}
			UpdateInfo();
        }
	}
	
	private void SlideLeft(GameObject go)
	{
		Debug.Log("Left");
		Actor3DAvatar avatar = actorLoader.Content;        
        if(avatar != null && refCard.DowngradeRare())
        {
			currentViewIndex--;
			if(refCard.Data.n_TEXTURES == -1)
			{
            	avatar.Grade = refCard.Rare;
			}
			UpdateInfo();
        }
	}
	
	private void UpdateRareButton()
	{
		// With MaxRare 3: at index 1 only the right button shows, at 2 both show, and at 3 the
		// test 3+1 > 3 hides the right one.
		if((currentViewIndex+1) > refCard.MaxRare)
		{
			NGUITools.SetActive(btnSlideRight.gameObject, false);
		}
		else 
		{
			NGUITools.SetActive(btnSlideRight.gameObject, true);
		}
		
		NGUITools.SetActive(btnSlideLeft.gameObject, currentViewIndex != 1);
	}
	
	private void ChangeActionHandler(GameObject go)
	{
		PlayAciton();
		if(refCard != null)
		{
			DNMTools.StopVoice();
			// Range on ints excludes the upper bound, so this yields 0 or 1 and picks either voice
			// with equal odds. StopVoice runs first so clips never overlap.
			if(UnityEngine.Random.Range(0,2) == 0)
			{
				DNMTools.PlayVoice(refCard.Data.s_VOICE_1);
			}
			else
			{
				DNMTools.PlayVoice(refCard.Data.s_VOICE_2);
			}
		}
    }
	
	/// <summary>
	/// Plays actions[currentAction] and then advances the index, wrapping after 3 back to 0, so
	/// repeated taps cycle through four animations.
	/// </summary>
	private void PlayAciton()
	{
		Debug.Log(actions[currentAction]);
		actorLoader.CurrentAnimate = actions[currentAction];
		++currentAction;
        if (currentAction >= 4)
        {
            currentAction = 0;
        }
	}
	
	protected override void OnShow(object info)
	{
		base.OnShow(info);
		ModuleBase<GalleryModule>.Instance.MaterializeResopnseEvent += MaterializeResponseHandler;
		// An int argument is looked up as a row ID; an IIIUSTRATIONS argument is used directly.
		// With null the previously shown gallery stays in use, and any other type yields null and
		// stops here.
		if(info is int)
		{
			gallery = (IIIUSTRATIONS)ConstDataReader.Instance.GetRow<IIIUSTRATIONS>(76, (int)info);
		}
		else if(info != null)
		{
			gallery = (info as IIIUSTRATIONS);
		}
		
		if(gallery == null)
		{
			return;
		}
		refCard = BaseCard.CreateBaseItem(gallery.n_EXCHANGE_ID);
		if(refCard.Data.n_TEXTURES != -1)
		{
			// Just to prevent texture load fail
			refCard.UpgradeRareTo(1);
		}
		// Reset together with UpgradeRareTo(1) above, so the index and the card's rarity start
		// matching.
		currentViewIndex = 1;
		UpdateInfo();
		// The confirm panel and effect node are hidden so a reopened panel never shows leftovers
		// from an earlier exchange.
		NGUITools.SetActive(PanelMaterializeConfirm.gameObject, false);
		NGUITools.SetActive(MaterializeEffectNode.gameObject, false);
	}
	
	protected override void OnHide()
	{
		base.OnHide();
		DNMTools.StopVoice();
		ModuleBase<GalleryModule>.Instance.MaterializeResopnseEvent -= MaterializeResponseHandler;
	}

	/// <summary>
	/// 根據取得的卡牌資訊更新UI各元件資訊
	/// </summary>
	public override void UpdateInfo()
	{
		// Level is forced to MaxLevel before any stat is read, so every number shown is the
		// max-level value.
		refCard.Level = refCard.MaxLevel;
		
		classLabel.text = ConstDataUtil.GetVariableText(1, (int)refCard.Role);
		magicAreaLabel.text = ConstDataUtil.GetVariableText(2, refCard.MagicField);
		
		UpdateAttributeLabel(labelAttack, 0, refCard.Attack);
		UpdateAttributeLabel(labelDefence, 0, refCard.Defence);
		UpdateAttributeLabel(labelHealthPoint, 0, refCard.HealthPoint);
		
		UpdateAttributeLabel(labelHitRate, 0, refCard.HitRate);
		UpdateAttributeLabel(labelCriRate, 0, refCard.CriticalRate);
		UpdateAttributeLabel(labelCriDamage, 0, refCard.CriticalDamage);
		UpdateAttributeLabel(labelResistCri, 0, refCard.ResistCritical);
		UpdateAttributeLabel(labelDodge, 0, refCard.Dodge);

		base.UpdateInfo();
		// Entries with no positive fragment cost cannot be exchanged, so the whole exchange block
		// is hidden.
		if(gallery.n_SCRAP <= 0)
		{
			NGUITools.SetActive(objMaterlize, false);
		}
		else 
		{
			NGUITools.SetActive(objMaterlize, true);
			UpdateAttributeLabel(labelMoney, 579, gallery.n_MONEY);//兌換金幣需求：？
			
			int curScrap = Mathf.Max(ModuleBase<GalleryModule>.Instance.GetFragmentByGalleryID(gallery.n_ID),0);
			// Text 578 gets the owned count, and the second placeholder is replaced with the
			// requirement. Owning 3 of 10 gives the (3/10) form noted beside it.
			labelScrap.text  = ConstDataUtil.GetUIText(578, curScrap);//兌換碎片數量：(？／？)
			labelScrap.text  = labelScrap.text.Replace("$V2", gallery.n_SCRAP.ToString());
			// The button is enabled only once the owned count reaches the requirement, which
			// matches the fragment check in MaterializeHandler.
			btnMaterialize.isEnabled = curScrap < gallery.n_SCRAP ? false : true;
		}
		
		labelDescribe.text = ConstDataUtil.GetCardTip(refCard.CardID);
		UpdateAttributeLabel(labelLevel, 0, refCard.Level);
		
		UpdateRareButton();
		
		// The scroll view is reset before the table repositions, so each refresh starts at the
		// top.
		scrollView.ResetPosition();
		scrollView.RestrictWithinBounds(true);
		StartCoroutine(rePositionTable());
	}
	
	/// <summary>
	/// Waits for the end of two frames so labels set in the same UpdateInfo call are in place. The
	/// switch button is turned off while the table repositions and on again right after.
	/// </summary>
	private IEnumerator rePositionTable()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		attributeSwitchButton.gameObject.SetActive(false);
		tableView.Reposition();
		attributeSwitchButton.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// False means the five extra stat rows are hidden. Each switch click flips it.
	/// </summary>
	private bool bShowAttrbuteDetail = false;
	//--------------Switch Drag Button ---------------------
	/// <summary>
	/// 詳細屬性切換鈕
	/// </summary>
	public UIButton attributeSwitchButton;
	public UISprite attributeBackgroundSprite;
	/// <summary>
	/// 生命
	/// </summary>
	public GameObject hpObject;
	/// <summary>
	/// 攻擊
	/// </summary>
	public GameObject atkObject;
	/// <summary>
	/// 防禦
	/// </summary>
	public GameObject defObject;
	
	/// <summary>
	/// 命中
	/// </summary>
	public GameObject hitObject;
	/// <summary>
	/// 幸運
	/// </summary>
	public GameObject lukObject;
	/// <summary>
	/// 暴擊
	/// </summary>
	public GameObject criObject;
	/// <summary>
	/// 格檔
	/// </summary>
	public GameObject blkObject;
	/// <summary>
	/// 敏捷
	/// </summary>
	public GameObject agiObject;
	//------------------Switch ends ------------------
	
	private void OnAttributeSwitchHandler(GameObject obj)
	{	
		bShowAttrbuteDetail = !bShowAttrbuteDetail;
		
		hitObject.SetActive(bShowAttrbuteDetail);
		lukObject.SetActive(bShowAttrbuteDetail);
		criObject.SetActive(bShowAttrbuteDetail);
		blkObject.SetActive(bShowAttrbuteDetail);
		agiObject.SetActive(bShowAttrbuteDetail);
		
		int attrBoardHeight = 0;
		Vector3 switchButtonPos = attributeSwitchButton.transform.localPosition;
		// Both states keep the same 110-unit gap: board 400 and button y -240 when expanded, 290
		// and -130 when collapsed.
		if (bShowAttrbuteDetail)
		{
			attrBoardHeight = 400;
			switchButtonPos.y = -240.0f;
			// The turns alternate between -180 and +180, so two clicks return the arrow to where
			// it started.
			attributeSwitchButton.transform.Rotate(new Vector3(0, 0, -180));
		}
		else
		{
			attrBoardHeight = 290;
			switchButtonPos.y = -130.0f;
			attributeSwitchButton.transform.Rotate(new Vector3(0, 0, 180));
		}
		
		attributeBackgroundSprite.height = attrBoardHeight;
		attributeSwitchButton.transform.localPosition = switchButtonPos;
		
		// The button's bobbing tween is rebased on the new position, ranging 5 units below to 5
		// above it, so it does not pull the button back.
		TweenPosition lstTweenPos = attributeSwitchButton.GetComponent<TweenPosition>();
		if (lstTweenPos != null)
		{
			lstTweenPos.from = new Vector3(switchButtonPos.x, switchButtonPos.y - 5.0f, switchButtonPos.z);
			lstTweenPos.to = new Vector3(switchButtonPos.x, switchButtonPos.y + 5.0f, switchButtonPos.z);
		}
		
		StartCoroutine(rePositionTable());
	}
	public GameObject MaterializeEffectNode;
	
	/// <summary>
	/// If the effect asset cannot be loaded, nothing happens and no exchange request is sent.
	/// </summary>
	void PlayMaterialiazeEffect()
	{
		GameObject effectObj =  Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_034_FX_01"), true, false);
		if(effectObj != null)
		{
			PlayAciton();
			NGUITools.SetActive(MaterializeEffectNode.gameObject, true);
			FXOperation op = new FXOperation(MaterializeEffectNode, effectObj, 0.7f);
			op.Execute(OnPlayMaterializeEffectEnd);
			
			// Clicks stay off until MaterializeResponseHandler turns them back on.
			UIHelper.UseClick = false;
		}
	}
	
	/// <summary>
	/// The server request is sent only once the effect has finished.
	/// </summary>
	void OnPlayMaterializeEffectEnd (IOperation operation)
	{
		ModuleBase<GalleryModule>.Instance.MaterializeCard(gallery.n_ID);
	}
	
	public UIPanel PanelMaterializeConfirm;
	public UILabel LabelMaterializeSuccess;
	public UIButton ButtonMaterializeConfirm;
	public CardIcon CardIconMaterializeConfirm;
	
	/// <summary>
	/// UID of the card just created, kept from the response until the confirm click and reset to 0
	/// after it.
	/// </summary>
	private long _newCardID = 0;
	
	void MaterializeResponseHandler(bool success, long newCardID)
	{
		// Clicks are turned back on first, so a failed exchange or a card that cannot be found
		// never leaves the UI locked.
		UIHelper.UseClick = true;
		
		if (!success)
		{
			return;
		}
		
		CardItem newCardItem = ModuleBase<CardModule>.Instance.FindCardByUID(newCardID);
		if (newCardItem == null)
		{
			Debug.LogError("找不到圖鑑兌換後的卡片資料(newCardID=" + newCardID + ")");
			return;
		}
		_newCardID = newCardID;
		NGUITools.SetActive(PanelMaterializeConfirm.gameObject, true);
		// Text 885 gets its placeholder replaced with the name already shown in labelName.
		LabelMaterializeSuccess.text = ConstDataUtil.GetUIText(885).Replace("$V1", labelName.text);
		CardIconMaterializeConfirm.CardItem = newCardItem;
	}
	
	/// <summary>
	/// Looks the card up again by the stored UID, opens its detail page, then hides the confirm
	/// panel.
	/// </summary>
	void MaterializeConfirmHandler(GameObject go)
	{
		
		CardItem newCardItem = ModuleBase<CardModule>.Instance.FindCardByUID(_newCardID);
		if (newCardItem == null)
		{
			Debug.LogError("找不到圖鑑兌換後的卡片資料(newCardID=" + _newCardID + ")");
			return;
		}
		Singleton<UIManager>.Instance.OpenNextPage(UIName.MyCardDetail, newCardItem);
		NGUITools.SetActive(PanelMaterializeConfirm.gameObject, false);
		_newCardID = 0;
	}
	
	public UISprite SpriteCost;
	public UISprite SpriteLevel;
	public UILabel classLabel;
	public UILabel magicAreaLabel;
}

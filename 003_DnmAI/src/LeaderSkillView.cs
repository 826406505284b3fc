/*
 * Screen for putting the world tree's current reward skill onto one of a chosen card's two leader
 * skill slots, or abandoning it. The chosen card arrives as a CardItem[] in OnShow after the card
 * list page returns. Its 3D model and skills are then loaded, and selecting a slot plays that
 * slot's tween and enables confirm. Confirm and abort send requests through WorldTreeModule,
 * behind a warning box when the skill reaches the threshold from variable 67. A persistent actor
 * effect follows the selection, while a one-shot confirm effect plays on each replace.
 */
using DivinaMProtocol;
using DivinaMProtocol.WorldTree;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeaderSkillView : UIView
{
    public UIButton abortBtn;
    public UIButton confirmBtn;
    public Actor3DLoader actorLoader;
	
    public UIButton selectBtn;
    /// <summary>
    /// Cleared after a confirm reply, on abort and on hide; SelectedCard exposes it read-only.
    /// </summary>
    private CardItem selectedCard;
    public CardSkillController rewardSkill;

    public UISimpleList skillList;
    public TweenEffect[] Directeffect;
    public UILabel confirmLabel;
    private GameObject mActorFXObj;
    private GameObject mConfirmFXObj;

    const string FX_ACTOR = "U_MAIN_036_FX_08";
    const string FX_CONFIRM = "U_MAIN_036_FX_07";

    public CardItem SelectedCard
    {
        get { return selectedCard; }
    }

    protected override void Awake()
    {
        EventDelegate.Add(abortBtn.onClick, AbortBtnClickHandler);
        EventDelegate.Add(confirmBtn.onClick, ConfirmBtnClickHandler);
        EventDelegate.Add(selectBtn.onClick, SelectCardHandeler);
        skillList.OnSelectionChanged += UpdateButtons;
        skillList.IsAutoHide = false;

        // The actor effect is created once here under actorFXContainer and hidden; later code only
        // toggles it.
        GameObject actorFX = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(FX_ACTOR));
        if (actorFX != null)
        {
            mActorFXObj = DNMTools.ClonePrefabToParent(actorFX, actorFXContainer);
        }
        if (mActorFXObj != null)
        {
            mActorFXObj.SetActive(false);
        }

        base.Awake();
    }

	public GameObject actorFXContainer;
	
	public GameObject confirmFXContainer;
	
    protected override void OnShow(object info)
    {
        // Removes any confirm effect left from the previous visit before the screen refreshes.
        if (mConfirmFXObj != null)
        {
            NGUITools.Destroy(mConfirmFXObj);
        }
        // A null or non-array payload clears the card, and so does an empty array; only the first
        // element of a longer array is used.
        CardItem[] cards = info as CardItem[];
        if (cards != null)
        {
            selectedCard = cards.Length > 0 ? cards[0] : null;
        }
        else
        {
            selectedCard = null;
        }
        CleanTweenEffect();
        UpdateCardInfo(selectedCard);
        UpdateInfo();
    }

    /// <summary>
    /// Resets every tween, greys out and disables confirm, and unloads the card, so the next show
    /// starts empty.
    /// </summary>
    protected override void OnHideLater()
    {
        foreach (TweenEffect e in Directeffect)
        {
            e.MoveToFirst();
        }

        // 确定按钮置灰
        if (confirmBtn.tweenTarget != null)
        {
            UIWidget target = confirmBtn.tweenTarget.GetComponent<UIWidget>();
            if (target != null)
            {
                target.color = confirmBtn.disabledColor;
            }
        }
        confirmBtn.isEnabled = false;
        selectedCard = null;
        UpdateCardInfo(selectedCard);
    }

    public void SetupReward(SkillItem skill)
    {
        rewardSkill.CurrentSkillItem = skill;
    }

    /// <summary>
    /// With no reward skill the abort is sent at once. A reward skill at or above the threshold
    /// needs a red-titled warning accepted first.
    /// </summary>
    private void AbortBtnClickHandler()
    {
        if (rewardSkill.CurrentSkillItem == null)
        {
            AbortHandler(null);
            return;
        }
        int leaderStarLevel = ConstDataUtil.GetIVariable(67);
        if (rewardSkill.CurrentSkillItem.Rank >= leaderStarLevel)
        {
            ButtonParam param = new ButtonParam();
            param.buttonText = ConstDataUtil.GetUIText(183);
            param.buttonCallback = AbortHandler;
            ButtonParam param2 = new ButtonParam();
            param2.buttonText = ConstDataUtil.GetUIText(826);
            Singleton<UIManager>.Instance.Popup(UIName.CheckBox, new MessageBoxShower(ConstDataUtil.GetUIText(910, ConstDataUtil.GetVariableText(3, leaderStarLevel)), param, param2) { strTitle = ConstDataUtil.GetUIText(784), titleColor = Color.red });
        }
        else
        {
            AbortHandler(null);
        }
    }

    /// <summary>
    /// Sends the abort with no reply handler and forgets the selected card.
    /// </summary>
    private void AbortHandler(GameObject go)
    {
        AbortHarvestSkillReq req = new AbortHarvestSkillReq();
        ModuleBase<WorldTreeModule>.Instance.SendCommand(req);
        selectedCard = null;
    }

    private void ConfirmBtnClickHandler()
    {
        SkillItem skill = skillList.SelectedItem as SkillItem;
        int needStar = ConstDataUtil.GetIVariable(67);
        if (skill != null && skill.Rank >= needStar)
        {
            ButtonParam param = new ButtonParam();
            param.buttonText = ConstDataUtil.GetUIText(183);
            param.buttonCallback = ReplaceConfirmHandler;
            ButtonParam param2 = new ButtonParam();
            param2.buttonText = ConstDataUtil.GetUIText(8);
            param2.buttonCallback = CancelHandler;

            // The actor effect stays hidden while the warning box is open; both buttons turn it
            // back on through their callbacks.
            if (mActorFXObj != null)
            {
                mActorFXObj.SetActive(false);
            }
            Singleton<UIManager>.Instance.Popup(UIName.CheckBox, new MessageBoxShower(ConstDataUtil.GetUIText(466, ConstDataUtil.GetVariableText(3, needStar)), param, param2));
        }
        else
        {
            ReplaceConfirmHandler(null);
        }
    }

    private void CancelHandler(GameObject go)
    {
        if (mActorFXObj != null)
        {
            mActorFXObj.SetActive(true);
        }
    }

    /// <summary>
    /// The confirm effect destroys itself when playback ends, and the detector is added if the
    /// prefab lacks it. The request reads selectedCard, which the confirm button's enabled state
    /// already requires.
    /// </summary>
    private void ReplaceConfirmHandler(GameObject go)
    {
        if (mActorFXObj != null)
        {
            mActorFXObj.SetActive(true);
        }
        GameObject confirmFX = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(FX_CONFIRM));
        if (confirmFX != null)
        {
            mConfirmFXObj = DNMTools.ClonePrefabToParent(confirmFX, confirmFXContainer);
            FXPlayEndDetector detector = mConfirmFXObj.GetComponent<FXPlayEndDetector>();
            if (detector == null)
            {
                detector = mConfirmFXObj.AddComponent<FXPlayEndDetector>();
            }
            detector.IsDestroyAfterPlayEnd = true;
        }

        ReplaceLeaderSkillReq req = new ReplaceLeaderSkillReq();
        req.TargetCard = selectedCard.UniqueID;
        // The list holds two items, so the selected index sent here is 0 or 1.
        req.SkillIndex = (byte)skillList.SelectedIndex;
        ModuleBase<WorldTreeModule>.Instance.SendCommand(req, ConfirmHandler);
    }

    private void ConfirmHandler(ServerServiceEvent obj)
    {
        selectedCard = null;
    }

    private void SelectCardHandeler()
    {
        CardPanelOption option = new CardPanelOption();
        option.Type = CardListType.AssignSkill;
        option.MaxSelectedNum = 1;
        if (selectedCard != null)
        {
            option.RemoveTarget = selectedCard.UniqueID;
        }
        Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, data: option);
    }

    void UpdateInfo()
    {
        if (mActorFXObj != null)
        {
            mActorFXObj.SetActive(selectedCard != null);
        }
        rewardSkill.CurrentSkillItem = ModuleBase<WorldTreeModule>.Instance.NowSkill;
        UpdateButtons();
    }

    /// <summary>
    /// Confirm needs both a card and a selected slot; the label is white when enabled and half grey
    /// otherwise.
    /// </summary>
    private void UpdateButtons()
    {
        confirmBtn.isEnabled = selectedCard != null && skillList.SelectedIndex != -1;
        if (confirmBtn.isEnabled)
        {
            confirmLabel.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            confirmLabel.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
        ChangeTweenEffect(skillList.SelectedIndex);
    }
	
	/// <summary>
	/// Out-of-range indexes, including -1 from a cleared selection, are ignored. Example: index 1
	/// with two effects stops and rewinds both, then plays the second.
	/// </summary>
	private void ChangeTweenEffect(int index)
	{
		if(index < 0 || index > Directeffect.Length - 1)
		{
			return;
		}
		foreach(TweenEffect e in Directeffect)
		{
			e.Stop();
			e.MoveToFirst();
		}
		Directeffect[index].Execute(null);
	}
	
	private void CleanTweenEffect()
	{
		foreach(TweenEffect e in Directeffect)
		{
			e.Stop();
			e.MoveToFirst();
		}
	}

    /// <summary>
    /// Loads or unloads the 3D actor together with the skill list, so the model and skills describe
    /// the same card.
    /// </summary>
    private void UpdateCardInfo(CardItem item)
    {
        if (item != null)
        {
            actorLoader.Load(item);
            skillList.DataProvider = new List<SkillItem>(2) { item.LeaderSkill1, item.LeaderSkill2 };
            skillList.Invalidate();
            skillList.Refresh();
        }
        else
        {
            actorLoader.Unload();
            skillList.DataProvider = null;
        }
    }

}

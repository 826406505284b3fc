/*
 * Drives the card level-up (fusion) screen: one base card is fed up to eight material cards, and
 * the panel previews and then animates the result. OnShow takes either the base card or the
 * material picks, and UpdateInfo turns them into labels, progress bars and a gold cost through a
 * CardDataCache snapshot. Confirming goes through FusionStart and CardUpgrade to the card module,
 * whose completion callback plays per-slot effects. The last filled slot's effect triggers
 * OnRedPointComplete, which starts the TweenExp chain; that chain steps cardDataCache one level at
 * a time towards newData and ends in UpdateInfo.
 */
using DivinaMProtocol;
using DivinaMProtocol.Common;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardUpgradePanelController : UIViewContainer
{
	/// <summary>
	/// Card copy whose Exp comes from the stored level instead of a stored value: setting cardlevel
	/// makes Exp the threshold returned by GetExpForLevel for that level.
	/// </summary>
	private class CardItem2 : CardItem
	{
		private int mlevel;

		public int cardlevel
		{
			set
			{
				this.mlevel = value;
			}
		}

		public override int Exp
		{
			get
			{
				return ConstDataUtil.GetExpForLevel(this.mlevel, false);
			}
		}

		public CardItem2(CardInfo cardInfo, CARD_DATA cardData) : base(cardInfo, cardData)
		{
		}
	}

	/// <summary>
	/// Snapshot of the base card used for display math. It is a struct, but cardItem2 is a
	/// reference, so copies such as cardDataCache = newData share one CardItem2, and a level set
	/// through one copy is seen by the other.
	/// </summary>
	private struct CardDataCache
	{
		public CardUpgradePanelController.CardItem2 cardItem2;

		private int cardLevel;

		/// <summary>
		/// Exp still needed to reach the next level; 0 at max level.
		/// </summary>
		public int expTillNextLevel;

		/// <summary>
		/// Fill fraction of the current level's exp span, 0 to 1.
		/// </summary>
		public float expBarValue;

		/// <summary>
		/// The setter recalculates expTillNextLevel and expBarValue as if the card had just entered
		/// the level. The constructor writes the field directly to keep the real partial progress.
		/// </summary>
		public int CardLevel
		{
			get
			{
				return this.cardLevel;
			}
			set
			{
				this.cardLevel = value;
				this.CalculateExp(this.cardLevel);
			}
		}

		/// <summary>
		/// Builds the copy from the live card's data, rarity, equipment in every slot, and exp. For
		/// example, with thresholds 1000 for this level and 1500 for the next and card exp 1200,
		/// expTillNextLevel is 300 and the bar is 0.4. At MaxLevel the bar is full and nothing is
		/// left to earn.
		/// </summary>
		public CardDataCache(CardItem cardData)
		{
			this.cardItem2 = new CardUpgradePanelController.CardItem2(new CardInfo(), cardData.Data);
			this.cardItem2.cardlevel = cardData.Level;
			this.cardItem2.UpdateRare(cardData.Rare);
			this.cardItem2.UpdateEquipment(cardData.Weapon, ItemType.WEAPON_SLOT);
			this.cardItem2.UpdateEquipment(cardData.Head, ItemType.HEAD_SLOT);
			this.cardItem2.UpdateEquipment(cardData.Body, ItemType.BODY_SLOT);
			this.cardItem2.UpdateEquipment(cardData.Hand, ItemType.HAND_SLOT);
			this.cardItem2.UpdateEquipment(cardData.Feet, ItemType.FEET_SLOT);
			this.cardItem2.UpdateEquipment(cardData.Ring, ItemType.RING_SLOT);
			this.cardItem2.UpdateEquipment(cardData.MainSkill, ItemType.MAIN_SKILL_SLOT);
			this.cardItem2.UpdateEquipment(cardData.SubSkill, ItemType.SUB_SKILL_SLOT);
			this.cardItem2.UpdateExp(cardData.Exp);
			this.cardLevel = cardData.Level;
			if (this.cardLevel == cardData.MaxLevel)
			{
				this.expTillNextLevel = 0;
				this.expBarValue = 1f;
			}
			else
			{
				int expForLevel = ConstDataUtil.GetExpForLevel(this.cardLevel, false);
				int expForNextLevel = ConstDataUtil.GetExpForLevel(this.cardLevel + 1, false);
				this.expTillNextLevel = expForNextLevel - cardData.Exp;
				this.expBarValue = (float)(cardData.Exp - expForLevel) / (float)(expForNextLevel - expForLevel);
			}
		}

		/// <summary>
		/// Sets expTillNextLevel to the whole span between this level's threshold and the next, and
		/// empties the bar. TweenExp relies on this after each level-up step.
		/// </summary>
		private void CalculateExp(int level)
		{
			int expForLevel = ConstDataUtil.GetExpForLevel(this.cardLevel, false);
			int expForNextLevel = ConstDataUtil.GetExpForLevel(this.cardLevel + 1, false);
			this.expTillNextLevel = expForNextLevel - expForLevel;
			this.expBarValue = 0f;
		}

		/// <summary>
		/// The argument is exp counted from the start of the current level; adding that level's
		/// threshold back gives total exp for GetCardLevel. For example, at a level starting at
		/// 1000 exp, an argument of 700 becomes a total of 1700.
		/// </summary>
		public int CalculateLV(int exp)
		{
			int expForLevel = ConstDataUtil.GetExpForLevel(this.cardLevel, false);
			int exp2 = exp + expForLevel;
			int cardLevel = ConstDataUtil.GetCardLevel(exp2, this.cardItem2.Rare, 1);
			return cardLevel;
		}

		/// <summary>
		/// Changes the shared cardItem2's level before reading the stat, so the item is left at the
		/// last level asked for.
		/// </summary>
		public int GetAttack(int Level)
		{
			this.cardItem2.cardlevel = Level;
			return this.cardItem2.Attack;
		}

		public int GetDeffense(int Level)
		{
			this.cardItem2.cardlevel = Level;
			return this.cardItem2.Defence;
		}

		public int GetHealth(int Level)
		{
			this.cardItem2.cardlevel = Level;
			return this.cardItem2.HealthPoint;
		}
	}

	public UILabel atkLabel;

	public UILabel defLabel;

	public UILabel hpLabel;

	public UILabel lvLabel;

	public UILabel atkLabelvalue;

	public UILabel defLabelvalue;

	public UILabel hpLabelvalue;

	public UILabel lvLabelvalue;

	public UILabel atkLabelvalueAfterExp;

	public UILabel defLabelvalueAfterExp;

	public UILabel hpLabelvalueAfterExp;

	public UILabel lvLabelvalueAfterExp;

	public UILabel lvLabelMaxValue;

	public UILabel expEarnLabel;

	public UILabel expEarnLabelvalue;

	public UILabel goldCostLabel;

	public UILabel goldCostLabelvalue;

	public UILabel expNextLabel;

	public UILabel expNextLabelvalue;

	public UIProgressBar expProgressBar;

	public UIProgressBar expProgressBarAfterExp;

	public UIButton confirmButton;

	public UIButton autoSelectButton;

	public UISprite[] fertilizerSlots;

	public DNMIcon[] iconFertilizers;

	public GameObject MaskObject;

	/// <summary>
	/// Success effect object spawned by OnRedPointComplete; UpdateInfo destroys it.
	/// </summary>
	private GameObject mSuccessprefab;

	public GameObject selectCharactor;

	public GameObject cardUpgrade;

	/// <summary>
	/// Per-slot material effects, indexed like refSelectedCards, taken from the fusion effect's
	/// children named "1" to "8".
	/// </summary>
	private TweenEffect[] evolveEffects = new TweenEffect[8];

	/// <summary>
	/// Per-slot tweens whose finish hides the matching material icon through ResetMaterial1 to
	/// ResetMaterial8.
	/// </summary>
	private TweenNull[] materialtweenNull = new TweenNull[8];

	public TweenEffect LvUpEffect;

	public Actor3DLoader actorLoader;

	private const string EVOLVE_SOUND = "U_MAIN_013_FX_01";

	private const int MAX_FERTILIZER_AMOUNT = 8;

	private const int TEXT_ATK = 782;

	private const int TEXT_DEF = 783;

	private const int TEXT_HP = 781;

	private const int TEXT_LV = 780;

	private const int TEXT_COST = 97;

	private const int TEXT_EXP_EARN = 561;

	private const int TEXT_GOLD_COST = 562;

	private const int TEXT_EXP_NEXT = 563;

	private const int TEXT_EXP_LIMIT = 959;

	private const int Warning_Boundary = 179;

	private const int MAX_EFFECT = 8;

	/// <summary>
	/// Unique ID of the card whose 3D model is loaded; TweenExp also uses it to stop the animation
	/// if the base card has changed.
	/// </summary>
	private long CardUnique;

	private CardItem refCard;

	private int expEarn;

	private int goldCost;

	/// <summary>
	/// Base card state at the last UpdateInfo, which is the "before" side of the level-up
	/// animation; TweenExp moves it level by level.
	/// </summary>
	private CardUpgradePanelController.CardDataCache cardDataCache;

	/// <summary>
	/// Base card state right after fusion, which is the target of the animation.
	/// </summary>
	private CardUpgradePanelController.CardDataCache newData;

	/// <summary>
	/// Eight material slots; an index here matches the icon, slot sprite and effect with the same
	/// index, and null means the slot is empty.
	/// </summary>
	private CardItem[] refSelectedCards = new CardItem[8];

	/// <summary>
	/// Exp multiplier reported by the last fusion; OnRedPointComplete compares it to pick the
	/// success effect.
	/// </summary>
	private float multiplyExp = 1f;

	/// <summary>
	/// Slot waiting for a single-card pick; -1 means no pick is pending, which changes how OnShow
	/// reads its argument.
	/// </summary>
	private int SelectedPos = -1;

	/// <summary>
	/// Set by a click on the full-screen mask to cut the animation short; cleared on each
	/// UpdateInfo.
	/// </summary>
	private bool bSkipTween;

    public override string Title
	{
		get
		{
			return ConstDataUtil.GetUIText(560);
		}
	}

	protected override void OnShowLater()
	{
		// Reloads the 3D model only when the base card changed or nothing is loaded.
		if (this.CardUnique != this.refCard.UniqueID || this.actorLoader.Content == null)
		{
			this.CardUnique = this.refCard.UniqueID;
			this.actorLoader.Load((this.refCard as BaseCard), true, null, null);
		}
	}

	protected override void OnReset()
	{
		if (this.actorLoader != null)
		{
			this.actorLoader.Unload();
		}
	}

	/// <summary>
	/// Three cases. A CardItem with no pending slot becomes the new base card and clears all
	/// materials. With a pending slot, an empty array empties that slot, a non-empty one fills it
	/// with its first card, and anything else leaves the slot unchanged. Otherwise a CardItem[]
	/// replaces all materials in order from slot 0.
	/// </summary>
	protected override void OnShow(object info)
	{
		if (info is CardItem && this.SelectedPos == -1)
		{
			this.refCard = (info as CardItem);
			this.ResetIconFertilizers(this.iconFertilizers, this.fertilizerSlots);
			this.refSelectedCards = new CardItem[8];
		}
		else if (this.SelectedPos != -1)
		{
			CardItem[] array = info as CardItem[];
			if (array != null && array.Length <= 0)
			{
				this.refSelectedCards[this.SelectedPos] = null;
			}
            else if (array != null && array.Length > 0)
            {
                this.refSelectedCards[this.SelectedPos] = array[0];
            }
			this.SelectedPos = -1;
		}
		else if (info is CardItem[])
		{
			CardItem[] array2 = info as CardItem[];
			for (int i = 0; i < this.refSelectedCards.Length; i++)
			{
				this.refSelectedCards[i] = null;
			}
			for (int j = 0; j < array2.Length; j++)
			{
				this.refSelectedCards[j] = array2[j];
			}
		}
		// Stops tweens left over from an earlier animation so they do not overwrite the labels
		// rebuilt next.
		this.StopAllTween();
		this.UpdateInfo();
		this.UpdateFertilizers(this.iconFertilizers, this.fertilizerSlots, this.refSelectedCards);
	}

	protected override void OnHide()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(this.autoSelectButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.AutoSelectMaterial);
		UIEventListener.Get(this.confirmButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.FusionStart);
		for (int i = 0; i < this.fertilizerSlots.Length; i++)
		{
			UIEventListener.Get(this.fertilizerSlots[i].gameObject).onClick += new UIEventListener.VoidDelegate(this.ChooseOneFertilizer);
		}
		UIEventListener.Get(this.MaskObject.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnSkipTween);
		UIEventListener.Get(this.selectCharactor).onClick += new UIEventListener.VoidDelegate(this.SelectCharactor);
		// Stretches the mask collider to the full screen so a click anywhere during the animation
		// reaches OnSkipTween.
		BoxCollider component = this.MaskObject.GetComponent<BoxCollider>();
		if (component)
		{
			component.size = new Vector3(Singleton<UIManager>.Instance.ScreenRect.width, Singleton<UIManager>.Instance.ScreenRect.height, 0f);
		}
	}

	private void ResetMaterial1()
	{
		NGUITools.SetActive(this.iconFertilizers[0].gameObject, false, false);
	}

	private void ResetMaterial2()
	{
		NGUITools.SetActive(this.iconFertilizers[1].gameObject, false, false);
	}

	private void ResetMaterial3()
	{
		NGUITools.SetActive(this.iconFertilizers[2].gameObject, false, false);
	}

	private void ResetMaterial4()
	{
		NGUITools.SetActive(this.iconFertilizers[3].gameObject, false, false);
	}

	private void ResetMaterial5()
	{
		NGUITools.SetActive(this.iconFertilizers[4].gameObject, false, false);
	}

	private void ResetMaterial6()
	{
		NGUITools.SetActive(this.iconFertilizers[5].gameObject, false, false);
	}

	private void ResetMaterial7()
	{
		NGUITools.SetActive(this.iconFertilizers[6].gameObject, false, false);
	}

	private void ResetMaterial8()
	{
		NGUITools.SetActive(this.iconFertilizers[7].gameObject, false, false);
	}

	/// <summary>
	/// Goes back to the previous page in fusion card-list mode to pick a different base card.
	/// </summary>
	private void SelectCharactor(GameObject go)
	{
		CardPanelOption cardPanelOption = new CardPanelOption();
		cardPanelOption.Type = CardListType.Fusion;
		Singleton<UIManager>.Instance.OpenPrevPage(cardPanelOption);
	}

	/// <summary>
	/// Sums FusionExp over the filled slots and scales it by mul, truncating to int. With
	/// checkLimit, the label shows only the exp that passes the max-level threshold: for example, a
	/// threshold of 5000, card exp 4800 and 500 earned display 300.
	/// </summary>
	private void ShowExpEarnd(float mul, bool checkLimit = false)
	{
		this.expEarn = 0;
		for (int i = 0; i < this.refSelectedCards.Length; i++)
		{
			if (this.refSelectedCards[i] != null)
			{
				this.expEarn += this.refSelectedCards[i].FusionExp;
			}
		}
		this.expEarn = (int)(this.expEarn * mul);
		this.expEarnLabel.text = ConstDataUtil.GetUIText(561);
		this.expEarnLabel.color = Color.white;
		this.expEarnLabelvalue.text = this.expEarn.ToString();
		this.expEarnLabelvalue.color = Color.white;
		if (checkLimit)
		{
			int expForLevel = ConstDataUtil.GetExpForLevel(this.refCard.MaxLevel, false);
			int expBeyondMax = this.expEarn + this.refCard.Exp - expForLevel;
			if (expBeyondMax > 0)
			{
				this.expEarnLabelvalue.text = expBeyondMax.ToString();
			}
		}
	}

	private void StopAllTween()
	{
		TweenFloat component = this.atkLabelvalue.gameObject.GetComponent<TweenFloat>();
		if (component != null)
		{
			component.enabled = false;
		}
		component = this.defLabelvalue.gameObject.GetComponent<TweenFloat>();
		if (component != null)
		{
			component.enabled = false;
		}
		component = this.hpLabelvalue.gameObject.GetComponent<TweenFloat>();
		if (component != null)
		{
			component.enabled = false;
		}
		component = this.expNextLabelvalue.gameObject.GetComponent<TweenFloat>();
		if (component != null)
		{
			component.enabled = false;
		}
		TweenSlider component2 = this.expProgressBar.gameObject.GetComponent<TweenSlider>();
		if (component2 != null)
		{
			component2.enabled = false;
		}
		component2 = this.expProgressBarAfterExp.gameObject.GetComponent<TweenSlider>();
		if (component2 != null)
		{
			component2.enabled = false;
		}
	}

	/// <summary>
	/// Rebuilds every label and bar from refCard and the material slots, and is also the last step
	/// of the animation chain. It hides the mask and removes the success effect, so it returns the
	/// panel to its idle state.
	/// </summary>
	private void UpdateInfo()
	{
		this.bSkipTween = false;
		if (this.refCard == null)
		{
			return;
		}
		// Fresh snapshot; it also becomes the starting point of the next animation.
		this.cardDataCache = new CardUpgradePanelController.CardDataCache(this.refCard);
		int materialCount = 0;
		for (int i = 0; i < this.refSelectedCards.Length; i++)
		{
			if (this.refSelectedCards[i] != null)
			{
				materialCount++;
			}
		}
		this.ResetAttrLabel();
		this.atkLabel.text = ConstDataUtil.GetUIText(782, new object[]
		{
			string.Empty
		});
		this.atkLabelvalue.text = this.refCard.Attack.ToString();
		this.defLabel.text = ConstDataUtil.GetUIText(783, new object[]
		{
			string.Empty
		});
		this.defLabelvalue.text = this.refCard.Defence.ToString();
		this.hpLabel.text = ConstDataUtil.GetUIText(781, new object[]
		{
			string.Empty
		});
		this.hpLabelvalue.text = this.refCard.HealthPoint.ToString();
		this.lvLabel.text = ConstDataUtil.GetUIText(780, new object[]
		{
			string.Empty
		});
		this.lvLabelvalue.text = this.refCard.Level.ToString();
		this.lvLabelMaxValue.text = this.refCard.MaxLevel.ToString();
		this.expProgressBar.value = this.cardDataCache.expBarValue;
		this.expNextLabel.text = ConstDataUtil.GetUIText(563);
		this.expNextLabelvalue.text = this.cardDataCache.expTillNextLevel.ToString();
		NGUITools.SetActive(this.expProgressBarAfterExp.gameObject, false);
		// Sets the earned text and white colours first; the material branch below may recolour
		// them or replace the caption.
		this.ShowExpEarnd(1f, true);
		if (materialCount > 0)
		{
			int fusionExp = 0;
			for (int j = 0; j < this.refSelectedCards.Length; j++)
			{
				if (this.refSelectedCards[j] != null)
				{
					fusionExp += this.refSelectedCards[j].FusionExp;
				}
			}
			// Passes exp relative to the current level's start, which CalculateLV adds back, so
			// the level is looked up from the total fusionExp + refCard.Exp.
			int newLevel = this.cardDataCache.CalculateLV(fusionExp + this.refCard.Exp - ConstDataUtil.GetExpForLevel(this.refCard.Level, false));
			// Clears the current values written above. When the level changes, only the "after"
			// labels are filled; otherwise the current labels are refilled with values from
			// cardItem2 at the unchanged level.
			this.ResetAttrLabel();
			if (newLevel != this.refCard.Level)
			{
				this.atkLabelvalueAfterExp.text = this.cardDataCache.GetAttack(newLevel).ToString();
				this.defLabelvalueAfterExp.text = this.cardDataCache.GetDeffense(newLevel).ToString();
				this.hpLabelvalueAfterExp.text = this.cardDataCache.GetHealth(newLevel).ToString();
				this.lvLabelvalueAfterExp.text = newLevel.ToString();
			}
			else
			{
				this.atkLabelvalue.text = this.cardDataCache.GetAttack(newLevel).ToString();
				this.defLabelvalue.text = this.cardDataCache.GetDeffense(newLevel).ToString();
				this.hpLabelvalue.text = this.cardDataCache.GetHealth(newLevel).ToString();
				this.lvLabelvalue.text = newLevel.ToString();
			}
			int expForLevel = ConstDataUtil.GetExpForLevel(this.refCard.MaxLevel, false);
			// Red with the limit text when the total passes the max-level threshold, green
			// otherwise.
			if (expForLevel < fusionExp + this.refCard.Exp)
			{
				this.expEarnLabel.text = ConstDataUtil.GetUIText(959);
				this.expEarnLabel.color = Color.red;
				this.expEarnLabelvalue.color = Color.red;
			}
			else
			{
				this.expEarnLabelvalue.color = Color.green;
			}
			NGUITools.SetActive(this.expProgressBarAfterExp.gameObject, true);
			int totalExp = fusionExp + this.refCard.Exp;
			int expForNewLevel = ConstDataUtil.GetExpForLevel(newLevel, false);
			int expForNextLevel = ConstDataUtil.GetExpForLevel(newLevel + 1, false);
			// Fraction of the new level's span reached. For example, thresholds 2000 and 3000 with
			// a total of 2400 give 0.4. A level change overrides this with a full bar.
			this.expProgressBarAfterExp.value = (float)(totalExp - expForNewLevel) / (float)(expForNextLevel - expForNewLevel);
			if (newLevel != this.refCard.Level)
			{
				this.expProgressBarAfterExp.value = 1f;
			}
		}
		// Cost scales with the number of filled slots: for example, a FusionCost of 100 and three
		// materials cost 300.
		this.goldCost = this.refCard.FusionCost * materialCount;
		this.goldCostLabel.text = ConstDataUtil.GetUIText(562);
		this.goldCostLabelvalue.text = this.goldCost.ToString();
		this.confirmButton.isEnabled = (materialCount > 0);
		NGUITools.SetActive(this.MaskObject.gameObject, false, false);
		if (this.mSuccessprefab != null)
		{
			NGUITools.DestroyImmediate(this.mSuccessprefab);
		}
	}

	private void ResetAttrLabel()
	{
		this.atkLabelvalue.text = string.Empty;
		this.atkLabelvalueAfterExp.text = string.Empty;
		this.defLabelvalue.text = string.Empty;
		this.defLabelvalueAfterExp.text = string.Empty;
		this.hpLabelvalue.text = string.Empty;
		this.hpLabelvalueAfterExp.text = string.Empty;
		this.lvLabelvalue.text = string.Empty;
		this.lvLabelvalueAfterExp.text = string.Empty;
	}

	/// <summary>
	/// Cleans the first eight icons; the slot sprites are not touched.
	/// </summary>
	private void ResetIconFertilizers(DNMIcon[] IconFertilizers, UISprite[] FertilizerSlots)
	{
		for (int i = 0; i < 8; i++)
		{
			IconFertilizers[i].Clean();
		}
	}

	/// <summary>
	/// Starts from cleaned icons, then activates and fills the icon at the same index as each
	/// non-null card, so empty slots stay blank.
	/// </summary>
	public void UpdateFertilizers(DNMIcon[] IconFertilizers, UISprite[] FertilizerSlots, CardItem[] RefSelectedCards)
	{
		this.ResetIconFertilizers(IconFertilizers, FertilizerSlots);
		if (RefSelectedCards != null)
		{
			for (int i = 0; i < RefSelectedCards.Length; i++)
			{
				if (RefSelectedCards[i] != null)
				{
					NGUITools.SetActive(IconFertilizers[i].gameObject, true, false);
					IconFertilizers[i].UpdateValue(new object[]
					{
						RefSelectedCards[i]
					});
				}
			}
		}
	}

	/// <summary>
	/// If any selected material is flagged by FindWarningCardOrItem, a confirmation popup runs
	/// CardUpgrade on confirm; otherwise the upgrade starts at once.
	/// </summary>
	private void FusionStart(GameObject go)
	{
		List<CardItem> list = DNMTools.FindWarningCardOrItem<CardItem>(this.GetSelectedCards());
		if (list.Count > 0)
		{
            HighLevelCardOrItemWarningSubPanelController.Data data = new HighLevelCardOrItemWarningSubPanelController.Data { ResultListData = list.ConvertAll<object>((CardItem x) => x), OnConfirmButtonClicked = new Action<UIView>(CardUpgrade) };
			Singleton<UIManager>.Instance.Popup(UIName.HighLevelCardOrItemWarning, data, false, false, false);
		}
		else
		{
			this.CardUpgrade(null);
		}
	}

	public void CardUpgrade(UIView view)
	{
		// Removing before adding keeps a single subscription even if the upgrade is confirmed more
		// than once.
		ModuleBase<CardModule>.Instance.OnCardFusionComplete -= new Action<bool, float>(this.HandleOnCardFusionComplete);
		ModuleBase<CardModule>.Instance.OnCardFusionComplete += new Action<bool, float>(this.HandleOnCardFusionComplete);
		ModuleBase<CardModule>.Instance.CommandUpgrade(this.refCard, this.GetSelectedCards());
	}

	private List<CardItem> GetSelectedCards()
	{
		List<CardItem> list = new List<CardItem>();
		for (int i = 0; i < this.refSelectedCards.Length; i++)
		{
			if (this.refSelectedCards[i] != null)
			{
				list.Add(this.refSelectedCards[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// One-shot handler: it unsubscribes itself, then records the multiplier and shows the scaled
	/// earned exp. On success it spawns the fusion effect, wires the per-slot effects, and plays
	/// them for each filled slot.
	/// </summary>
	private void HandleOnCardFusionComplete(bool success, float multiply)
	{
		ModuleBase<CardModule>.Instance.OnCardFusionComplete -= new Action<bool, float>(this.HandleOnCardFusionComplete);
		this.multiplyExp = multiply;
		this.ShowExpEarnd(multiply, false);
		if (success)
		{
			// Highest filled index; only that slot's effect continues the chain, so the follow-up
			// runs once.
			int lastSelectedIndex = 0;
			for (int i = 0; i < this.refSelectedCards.Length; i++)
			{
				if (this.refSelectedCards[i] != null)
				{
					lastSelectedIndex = i;
				}
			}
			// Disables clicks until OnRedPointComplete turns them back on.
			UIHelper.UseClick = false;
			GameObject assetFromLocal = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_037_FX_01"), true, false);
			if (assetFromLocal != null)
			{
				GameObject gameObject = NGUITools.AddChild(this.cardUpgrade, assetFromLocal);
				AudioPlayer component = gameObject.GetComponent<AudioPlayer>();
				if (component != null)
				{
					// Keeps the effect's sound from auto-playing; the sound is played once
					// explicitly below.
					component.autoPlay = false;
				}
				if (gameObject != null)
				{
					gameObject.transform.localPosition = new Vector3(-270.3135f, 80f, 0f);
					for (int j = 1; j <= 8; j++)
					{
						GameObject gameObject2 = gameObject.FindInChild(j.ToString());
						if (! (gameObject2 == null))
						{
							this.evolveEffects[j - 1] = gameObject2.GetComponentInChildren<TweenEffect>();
							this.materialtweenNull[j - 1] = gameObject2.GetComponentInChildren<TweenNull>();
						}
					}
				}
				this.materialtweenNull[0].SetOnFinished(new EventDelegate.Callback(this.ResetMaterial1));
				this.materialtweenNull[1].SetOnFinished(new EventDelegate.Callback(this.ResetMaterial2));
				this.materialtweenNull[2].SetOnFinished(new EventDelegate.Callback(this.ResetMaterial3));
				this.materialtweenNull[3].SetOnFinished(new EventDelegate.Callback(this.ResetMaterial4));
				this.materialtweenNull[4].SetOnFinished(new EventDelegate.Callback(this.ResetMaterial5));
				this.materialtweenNull[5].SetOnFinished(new EventDelegate.Callback(this.ResetMaterial6));
				this.materialtweenNull[6].SetOnFinished(new EventDelegate.Callback(this.ResetMaterial7));
				this.materialtweenNull[7].SetOnFinished(new EventDelegate.Callback(this.ResetMaterial8));
			}
			for (int k = 0; k < this.refSelectedCards.Length; k++)
			{
				if (this.refSelectedCards[k] != null)
				{
					if (k == lastSelectedIndex)
					{
						// Only the last filled slot's effect calls OnRedPointComplete when it
						// finishes; the other slots play without a callback.
						this.evolveEffects[k].Execute(new Action<IOperation>(this.OnRedPointComplete));
					}
					else
					{
						this.evolveEffects[k].Execute(null);
					}
				}
			}
			DNMTools.PlaySound("U_MAIN_013_FX_01");
		}
	}

	private void OnSkipTween(GameObject go)
	{
		this.bSkipTween = true;
	}

	private void OnRedPointComplete(IOperation op)
	{
		GameObject phase;
		// Multipliers come from percent variables: for example, a value of 150 becomes 1.5. The
		// success effect is chosen by exact match with the recorded multiplier, with FX_02 as the
		// fallback.
		float bigSuccessMultiplier = ConstDataUtil.GetIVariable("BIG_SUCCESS") * 0.01f;
		float superSuccessMultiplier = ConstDataUtil.GetIVariable("SUPER_SUCCESS") * 0.01f;
		if (this.multiplyExp == bigSuccessMultiplier)
		{
			phase = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_037_FX_04"), true, false);
			this.mSuccessprefab = NGUITools.AddChild(base.gameObject, phase);
		}
		else if (this.multiplyExp == superSuccessMultiplier)
		{
			phase = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_037_FX_03"), true, false);
			this.mSuccessprefab = NGUITools.AddChild(base.gameObject, phase);
		}
		else
		{
			phase = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_037_FX_02"), true, false);
			this.mSuccessprefab = NGUITools.AddChild(base.gameObject, phase);
		}
		this.mSuccessprefab.transform.localPosition = new Vector3(-265f, 0f, 0f);
		// Showing the mask lets a click skip the animation from here on.
		NGUITools.SetActive(this.MaskObject.gameObject, true, false);
		for (int i = 0; i < this.refSelectedCards.Length; i++)
		{
			this.refSelectedCards[i] = null;
		}
		this.ResetIconFertilizers(this.iconFertilizers, this.fertilizerSlots);
		// Snapshot taken after fusion; its difference from cardDataCache drives the TweenExp
		// steps.
		this.newData = new CardUpgradePanelController.CardDataCache(this.refCard);
		this.atkLabelvalueAfterExp.text = string.Empty;
		this.defLabelvalueAfterExp.text = string.Empty;
		this.hpLabelvalueAfterExp.text = string.Empty;
		this.lvLabelvalueAfterExp.text = string.Empty;
		this.expProgressBarAfterExp.value = 0f;
		this.TweenExp(null);
		UIHelper.UseClick = true;
	}

	/// <summary>
	/// Tween callbacks truncate the float to an int for display.
	/// </summary>
	private void OnExpTillNextLevelUpdate(float newValue)
	{
		this.expNextLabelvalue.text = ((int)newValue).ToString();
	}

	private void OnAttackTillNextLevelUpdate(float newValue)
	{
		this.atkLabelvalue.text = ((int)newValue).ToString();
	}

	private void OnDefenseTillNextLevelUpdate(float newValue)
	{
		this.defLabelvalue.text = ((int)newValue).ToString();
	}

	private void OnHpTillNextLevelUpdate(float newValue)
	{
		this.hpLabelvalue.text = ((int)newValue).ToString();
	}

	/// <summary>
	/// Plays the level-up effect, then runs TweenExp again for the next level, which makes the
	/// animation a loop of one level per pass.
	/// </summary>
	private void TweenLvUpFinished()
	{
		this.LvUpEffect.Execute(new Action<IOperation>(this.TweenExp));
	}

	/// <summary>
	/// One animation step. While newData is above cardDataCache's level and no skip was asked for,
	/// it fills the bar, counts stats up by one level and repeats through TweenLvUpFinished. For
	/// example, going from level 3 to 5 runs two level-up passes and then the final pass. The final
	/// pass moves the bar and exp label to newData's values and ends in UpdateInfo.
	/// </summary>
	private void TweenExp(IOperation operation)
	{
		this.lvLabel.text = ConstDataUtil.GetUIText(780, new object[]
		{
			(this.cardDataCache.CardLevel).ToString()
		});
		// Stops the chain if the base card was cleared or replaced during the animation.
		bool cardStillValid = true;
		if (this.CardUnique <= 0L)
		{
			cardStillValid = false;
		}
		else if (this.refCard == null)
		{
			cardStillValid = false;
		}
		else if (this.refCard.UniqueID <= 0L)
		{
			cardStillValid = false;
		}
		else if (this.CardUnique != this.refCard.UniqueID)
		{
			cardStillValid = false;
		}
		if (!cardStillValid)
		{
			if (this.LvUpEffect != null)
			{
				this.LvUpEffect.Stop();
			}
			return;
		}
		if (this.newData.CardLevel > this.cardDataCache.CardLevel && !this.bSkipTween)
		{
			TweenSlider tweenSlider = TweenSlider.Begin(this.expProgressBar.gameObject, 0.5f, 1f);
			tweenSlider.enabled = true;
			// Starts the fill from empty if the bar already reads full from the previous pass.
			if (tweenSlider.from == 1f)
			{
				tweenSlider.from = 0f;
			}
			EventDelegate.Add(tweenSlider.onFinished, new EventDelegate.Callback(this.TweenLvUpFinished), true);
			TweenFloat tweenFloat = TweenFloat.Begin(this.expNextLabelvalue.cachedGameObject, 0.5f, 0f);
			tweenFloat.enabled = true;
			tweenFloat.from = (float)this.cardDataCache.expTillNextLevel;
			tweenFloat.onUpdate = new Action<float>(this.OnExpTillNextLevelUpdate);
			TweenFloat tweenFloat2 = TweenFloat.Begin(this.atkLabelvalue.cachedGameObject, 0.5f, 0f);
			tweenFloat2.enabled = true;
			tweenFloat2.from = (float)this.cardDataCache.GetAttack(this.cardDataCache.CardLevel);
			tweenFloat2.to = (float)this.cardDataCache.GetAttack(this.cardDataCache.CardLevel + 1);
			tweenFloat2.onUpdate = new Action<float>(this.OnAttackTillNextLevelUpdate);
			TweenFloat tweenFloat3 = TweenFloat.Begin(this.defLabelvalue.cachedGameObject, 0.5f, 0f);
			tweenFloat3.enabled = true;
			tweenFloat3.from = (float)this.cardDataCache.GetDeffense(this.cardDataCache.CardLevel);
			tweenFloat3.to = (float)this.cardDataCache.GetDeffense(this.cardDataCache.CardLevel + 1);
			tweenFloat3.onUpdate = new Action<float>(this.OnDefenseTillNextLevelUpdate);
			TweenFloat tweenFloat4 = TweenFloat.Begin(this.hpLabelvalue.cachedGameObject, 0.5f, 0f);
			tweenFloat4.enabled = true;
			tweenFloat4.from = (float)this.cardDataCache.GetHealth(this.cardDataCache.CardLevel);
			tweenFloat4.to = (float)this.cardDataCache.GetHealth(this.cardDataCache.CardLevel + 1);
			tweenFloat4.onUpdate = new Action<float>(this.OnHpTillNextLevelUpdate);
            // Incrementing through the property resets expTillNextLevel to the full new span and
            // the bar to 0, which is the starting point of the next pass.
            this.cardDataCache.CardLevel++;
			this.lvLabelvalue.text = this.cardDataCache.CardLevel.ToString();
			this.lvLabelMaxValue.text = this.refCard.MaxLevel.ToString();
		}
		else
		{
			// A skip click makes this final pass shorter, and remaining levels are not stepped
			// through.
			TweenSlider tweenSlider2 = TweenSlider.Begin(this.expProgressBar.gameObject, (!this.bSkipTween) ? 0.5f : 0.2f, this.newData.expBarValue);
			tweenSlider2.enabled = true;
			if (tweenSlider2.from == 1f)
			{
				tweenSlider2.from = 0f;
			}
			EventDelegate.Add(tweenSlider2.onFinished, new EventDelegate.Callback(this.UpdateInfo), true);
			TweenFloat tweenFloat5 = TweenFloat.Begin(this.expNextLabelvalue.cachedGameObject, (!this.bSkipTween) ? 0.5f : 0.2f, this.newData.expTillNextLevel);
			tweenFloat5.enabled = true;
			tweenFloat5.from = (float)this.cardDataCache.expTillNextLevel;
			tweenFloat5.onUpdate = new Action<float>(this.OnExpTillNextLevelUpdate);
			this.LvUpEffect.Stop();
			// Struct copy; from here both fields share newData's CardItem2.
			this.cardDataCache = this.newData;
		}
	}

	/// <summary>
	/// Opens the card list in material mode, up to eight picks, with lock, party and agent checks.
	/// It passes the unique IDs already chosen and excludes the base card.
	/// </summary>
	private void ChooseFertilizer(GameObject go)
	{
		CardPanelOption cardPanelOption = new CardPanelOption();
		cardPanelOption.Type = CardListType.FusionMaterial;
		cardPanelOption.MaxSelectedNum = 8;
		cardPanelOption.CheckLock = true;
		cardPanelOption.CheckParty = true;
		cardPanelOption.CheckAgent = true;
		if (this.refSelectedCards != null)
		{
			List<long> list = new List<long>();
			for (int i = 0; i < this.refSelectedCards.Length; i++)
			{
				if (this.refSelectedCards[i] != null)
				{
					list.Add(this.refSelectedCards[i].UniqueID);
				}
			}
			cardPanelOption.SelectedList = list;
		}
		if (this.refCard != null)
		{
			List<long> list2 = new List<long>();
			list2.Add(this.refCard.UniqueID);
			cardPanelOption.ExcludeList = list2;
		}
		Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, cardPanelOption);
	}

	private void ChooseOneFertilizer(GameObject go)
	{
		CardPanelOption cardPanelOption = new CardPanelOption();
		cardPanelOption.Type = CardListType.FusionMaterial;
		cardPanelOption.MaxSelectedNum = 8;
		cardPanelOption.CheckLock = true;
		cardPanelOption.CheckParty = true;
		cardPanelOption.CheckAgent = true;
		if (this.refSelectedCards != null)
		{
			List<long> list = new List<long>();
			for (int i = 0; i < this.refSelectedCards.Length; i++)
			{
				if (this.refSelectedCards[i] != null)
				{
					list.Add(this.refSelectedCards[i].UniqueID);
				}
			}
			cardPanelOption.SelectedList = list;
		}
		if (this.refCard != null)
		{
			List<long> list2 = new List<long>();
			list2.Add(this.refCard.UniqueID);
			cardPanelOption.ExcludeList = list2;
		}
		Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, cardPanelOption);
	}

	/// <summary>
	/// Clears the slots, then fills them tier by tier from intensity 1 up to a configured limit, so
	/// low-intensity cards are taken first, and it stops at eight.
	/// </summary>
	private void AutoSelectMaterial(GameObject go)
	{
		for (int i = 0; i < this.refSelectedCards.Length; i++)
		{
			this.refSelectedCards[i] = null;
		}
		int filledCount = 0;
		for (int j = 1; j <= ConstDataUtil.GetIVariable(267); j++)
		{
			filledCount = this.SelectCardListbyType(j, filledCount);
			if (filledCount >= 8)
			{
				break;
			}
		}
		this.UpdateInfo();
		this.UpdateFertilizers(this.iconFertilizers, this.fertilizerSlots, this.refSelectedCards);
	}

	/// <summary>
	/// Writes matching cards into consecutive slots starting at index and returns the next free
	/// index. A card is skipped if it is protected, in a party, the player's agent, already chosen
	/// or the base card, or if its intensity is above the tier. Later tiers therefore add only
	/// cards not taken by earlier ones.
	/// </summary>
	private int SelectCardListbyType(int intensity, int index)
	{
		List<CardItem> cardList = ModuleBase<CardModule>.Instance.CardList;
		foreach (CardItem cardItem in cardList)
		{
			if (cardItem != null)
			{
				if (!cardItem.CardProtected)
				{
					if (!ModuleBase<PartyModule>.Instance.CheckInParty(cardItem.UniqueID))
					{
						if (cardItem.UniqueID != ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.AgentUID)
						{
							if (!this.IsMaterialExist(cardItem.UniqueID))
							{
								if (this.refCard.UniqueID != cardItem.UniqueID)
								{
									if (cardItem.Data.n_INTENSITY <= intensity)
									{
										this.refSelectedCards[index] = cardItem;
										index++;
										if (index >= 8)
										{
											return index;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return index;
	}

	/// <summary>
	/// Stops at the first empty slot, which fits the way auto-selection fills slots from 0 without
	/// gaps.
	/// </summary>
	private bool IsMaterialExist(long uniqueID)
	{
		CardItem[] array = this.refSelectedCards;
		for (int i = 0; i < array.Length; i++)
		{
			CardItem cardItem = array[i];
			if (cardItem == null)
			{
				break;
			}
			if (cardItem.UniqueID == uniqueID)
			{
				return true;
			}
		}
		return false;
	}
}

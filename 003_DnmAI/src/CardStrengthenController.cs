using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using Galnevia.Common;
using UnityEngine;

public class CardStrengthenController : UIViewContainer
{
    /// <summary>
    /// Sizes materialData, evolveEffects and materialTween and bounds every slot index;
    /// ResetMaterial also indexes materialEquipment and labelMaterialNum up to this count, so those
    /// inspector arrays need at least this many entries.
    /// </summary>
    protected static int STRENGTHEN_GROUP_NUM = 5;
    protected static int STRENGTHEN_MAX_LV = 5;
    public override string Title
    {
		get { return ConstDataUtil.GetUIText(871); }
    }
    
    // ModeCardStrengthentController member object
    //
    public DNMIcon iconAttrBefore;
    public DNMIcon iconAttrAfter;

    public UILabel labelAttrValueBefore;
    public UILabel labelAttrValueAfter;

    public UILabel labelAttrNameBefore;
    public UILabel labelAttrNameAfter;

    public UISprite spriteAttrIconBefore;
    public UISprite spriteAttrIconAfter;

    /// <summary>
    /// spriteAttrMask is hidden once materials add experience; spriteAttrMask2 is shown and
    /// spriteDirection hidden when the attribute has reached its cap.
    /// </summary>
    public UISprite spriteAttrMask;
    public UISprite spriteAttrMask2;
    public UISprite spriteDirection;

    // Cost area
    public UILabel labelCostGold;

    public DNMButton btnStrengthen;
    public DNMButton btnAutoMaterial;

    // Equipment area
    //
    public UILabel labelAttrName;
    public UILabel labelStrengthenEXP;
    public UILabel labelStrengthenMax;
    public UISprite spriteStrengthenMax;
    public UIProgressBar expProgressBar;
    public UIProgressBar expProgressBarAfterExp;

    public DNMIcon strengthenATKIcon;
    public DNMIcon strengthenDEFIcon;
    public DNMIcon strengthenHPIcon;

    public UISprite spriteAtkMask;
    public UISprite spriteDefMask;
    public UISprite spriteHpMask;

    public DNMIcon sourceCardIcon;
    /// <summary>
    /// Replaced by a fresh FindCardByUID lookup in UpdateAttrData, so it always points at
    /// CardModule's current instance; sourceCardUID of 0 means no card has been chosen.
    /// </summary>
    private CardItem sourceCardData;
    /// <summary>
    /// Holds the strengthen rows currently on screen; after an enhance, TweenExp advances it one
    /// row ID at a time until it matches newDataCache, which is captured in OnFusionComplete.
    /// </summary>
    private CardDataCache cardDataCache;
    private CardDataCache newDataCache;
	
    public CardStrengthenRenderer[] materialEquipment;
    public UILabel[] labelMaterialNum;

    /// <summary>
    /// A null entry is an empty slot; index i matches materialEquipment[i] and labelMaterialNum[i].
    /// </summary>
    private TradeItemInfo[] materialData = new TradeItemInfo[STRENGTHEN_GROUP_NUM];
	
	/// <summary>
	/// Filled from the effect prefab's children named "1" to "5" in OnEnhanceServerResponse; entry
	/// i - 1 belongs to child i.
	/// </summary>
	private TweenEffect[]	evolveEffects = new TweenEffect[STRENGTHEN_GROUP_NUM];
	private TweenNull[]		materialTween = new TweenNull[STRENGTHEN_GROUP_NUM];

    private long sourceCardUID = 0;
    /// <summary>
    /// Cleared during each level-up step so UpdateEXPandLV leaves alone the bar value that the
    /// TweenSlider is animating.
    /// </summary>
    private bool updateExpBar = true;
    /// <summary>
    /// The result effect after an enhance; while it exists, most input handlers return early.
    /// </summary>
    private GameObject mResultObj;
    private GameObject EffectObject;
    public GameObject FxSetObject;
    public GameObject touchScreenBtn;
    
    /// <summary>
    /// Byte-backed so CardStrengthenRenderer can unbox a boxed value straight to byte and compare.
    /// </summary>
    public enum EnhanceType : byte
    {
        SOURCE_CARD = 0,
        ATTR_ATK = 1,
        ATTR_DEF = 2,
        ATTR_HP = 3,
        MATERIAL_EQUIPMENT = 4,
    }

    /// <summary>
    /// SOURCE_CARD means no attribute is focused; enhancing and auto-selecting refuse in that
    /// state.
    /// </summary>
    public EnhanceType nowFocusAttrType = EnhanceType.SOURCE_CARD;
    /// <summary>
    /// Set just before the item list page opens and invoked once when OnShow receives the returned
    /// BackpackItem[].
    /// </summary>
    private System.Action<BackpackItem[]> OnItemListPanelReturn = null;
    /// <summary>
    /// Result byte from the server; OnFusionComplete picks the result effect and its position by
    /// the values 1, 2 and 3.
    /// </summary>
    private byte successType = 0;
    /// <summary>
    /// Set by TouchScreen; TweenExp then stops stepping through rows and runs a single shorter
    /// tween to the final position.
    /// </summary>
    private bool bSkipTween;
    /// <summary>
    /// Bar fraction before the enhance, computed in CardEnhance and used as the tween start; reset
    /// to 0 after the first level step so later steps start from an empty bar.
    /// </summary>
    private float startBarValue;
    /// <summary>
    /// Holds its own three strengthen rows apart from the base card's enhance info, so the cache
    /// can show a row different from the one the card currently reports.
    /// </summary>
    private class CardItem2 : CardItem
    {
        private STRENGTHEN_INFO nowEnhanceHPInfo;
        private STRENGTHEN_INFO nowEnhanceAtkInfo;
        private STRENGTHEN_INFO nowEnhanceDefInfo;

        public CardItem2(CardInfo cardInfo, CARD_DATA cardData) : base(cardInfo, cardData)
        {

        }
        public STRENGTHEN_INFO EnhanceHPData {
            get {
                return nowEnhanceHPInfo;
            }
            set {
                nowEnhanceHPInfo = value;
            }
        }

        public STRENGTHEN_INFO EnhanceAtkData {
            get {
                return nowEnhanceAtkInfo;
            }
            set {
                nowEnhanceAtkInfo = value;
            }
        }

        public STRENGTHEN_INFO EnhanceDefData {
            get {
                return nowEnhanceDefInfo;
            }
            set {
                nowEnhanceDefInfo = value;
            }
        }
       
    }

    /// <summary>
    /// Being a struct, assigning it (as TweenExp does with newDataCache) copies the three IDs but
    /// shares the cardItem2 reference; calling SetEnhanceIDbyType on the cardDataCache field
    /// changes that field in place.
    /// </summary>
    private struct CardDataCache
    {
        public int enhanceAtkID;
        public int enhanceDefID;
        public int enhanceHpID;
        public CardItem2 cardItem2;
        public CardDataCache(CardItem cardData)
        {
			// 这里传的是 CardItem.Data, 不是数据本身
            cardItem2 = new CardItem2(new CardInfo(), cardData.Data);
            // IDs come from the card's current enhance rows; UpdateStrengthenData then reloads the
            // rows themselves from the STRENGTHEN_INFO table by ID.
            enhanceAtkID = cardData.EnhanceAtkInfo.n_ID;
            enhanceDefID = cardData.EnhanceDefInfo.n_ID;
            enhanceHpID = cardData.EnhanceHPInfo.n_ID;
            UpdateStrengthenData();
        }
        /// <summary>
        /// Must follow every SetEnhanceIDbyType call, because the rows on cardItem2 are only
        /// re-read here; TweenExp calls the two in that order.
        /// </summary>
        public void UpdateStrengthenData()
        {
            cardItem2.EnhanceAtkData = ConstDataUtil.GetRowData<STRENGTHEN_INFO>(ConstDataTables.STRENGTHEN_INFO, enhanceAtkID);
            cardItem2.EnhanceDefData = ConstDataUtil.GetRowData<STRENGTHEN_INFO>(ConstDataTables.STRENGTHEN_INFO, enhanceDefID);
            cardItem2.EnhanceHPData = ConstDataUtil.GetRowData<STRENGTHEN_INFO>(ConstDataTables.STRENGTHEN_INFO, enhanceHpID);
        }

        /// <summary>
        /// Returns null for SOURCE_CARD and MATERIAL_EQUIPMENT; each caller here returns early on
        /// null.
        /// </summary>
        public STRENGTHEN_INFO GetStrengthenDatabyType(EnhanceType eType)
        {
            if (eType == EnhanceType.ATTR_ATK) return cardItem2.EnhanceAtkData;
            if (eType == EnhanceType.ATTR_DEF) return cardItem2.EnhanceDefData;
            if (eType == EnhanceType.ATTR_HP) return cardItem2.EnhanceHPData;

            return null;
        }

        /// <summary>
        /// Any non-attribute type leaves all three IDs unchanged.
        /// </summary>
        public void SetEnhanceIDbyType(EnhanceType eType, int nID)
        {
            if (eType == EnhanceType.ATTR_ATK) enhanceAtkID = nID;
            if (eType == EnhanceType.ATTR_DEF) enhanceDefID = nID;
            if (eType == EnhanceType.ATTR_HP) enhanceHpID = nID;
        }
    }

    protected override void Start()
    {
        base.Start();
    }
    
    //
    // Monobehave methods 
    //
    
    protected override void Awake()
    {
        base.Awake();
		
		// Insert event 
		UIEventListener.Get(btnStrengthen.gameObject).onClick += OnStrengthenButton;
		UIEventListener.Get(strengthenATKIcon.gameObject).onClick += AttrAtkSelectHanlder;
		UIEventListener.Get(strengthenDEFIcon.gameObject).onClick += AttrDefSelectHanlder;
		UIEventListener.Get(strengthenHPIcon.gameObject).onClick += AttrHpSelectHanlder;
		UIEventListener.Get(sourceCardIcon.gameObject).onClick += CardSelectHanlder;
        UIEventListener.Get(btnAutoMaterial.gameObject).onClick += AutoSelectMaterials;

        sourceCardIcon.Type = DNMIcon.IconType.CARD;
        strengthenATKIcon.Type = DNMIcon.IconType.Enhance;
        strengthenDEFIcon.Type = DNMIcon.IconType.Enhance;
        strengthenHPIcon.Type = DNMIcon.IconType.Enhance;
        iconAttrBefore.Type = DNMIcon.IconType.Enhance;
        iconAttrAfter.Type = DNMIcon.IconType.Enhance;

        // Tags every material slot renderer with MATERIAL_EQUIPMENT; null entries are skipped.
        foreach (CardStrengthenRenderer item in materialEquipment)
        {
            if (item != null) item.Type = EnhanceType.MATERIAL_EQUIPMENT;
        }

    }
    
	protected override void OnShowLater()
	{

	}
    protected override void OnShow(object info)
    {
        // Resets visibility on every show, including the return from the item list, so a state
        // left over from a previous enhance does not persist.
        NGUITools.SetActive(touchScreenBtn, false);
        sourceCardIcon.gameObject.SetActive(true);
        strengthenATKIcon.gameObject.SetActive(true);
        strengthenDEFIcon.gameObject.SetActive(true);
        strengthenHPIcon.gameObject.SetActive(true);
        iconAttrBefore.gameObject.SetActive(true);
        iconAttrAfter.gameObject.SetActive(true);
        spriteAttrMask.gameObject.SetActive(true);
        spriteAttrMask2.gameObject.SetActive(false);
        spriteDirection.gameObject.SetActive(true);

        // Turns off a TweenSlider left on the bar from an earlier enhance so it stops driving
        // expProgressBar.value.
        TweenSlider slider = expProgressBar.gameObject.GetComponent<TweenSlider>();
        if (slider != null)
        {
            slider.enabled = false;
        }

        // A CardItem means a new source card: it is loaded and attack is focused at once. An array
        // is a material selection coming back. Null drops any pending UpdateMaterial subscription
        // so a later return applies no stale selection.
        if (info is CardItem)
        {
            CardItem cardItem = info as CardItem;
            UpdateSourceCard(cardItem);
            CardStrengthenRenderer(EnhanceType.ATTR_ATK);
        }
        else if (info is BackpackItem[])
        {
            var materials = info as BackpackItem[];
            // Cleared after one call; UpdateMaterialData subscribes again before each time it
            // opens the list.
            if (OnItemListPanelReturn != null)
            {
                OnItemListPanelReturn(materials);
                OnItemListPanelReturn = null;
            }
        }
        else if (info == null)
        {
            OnItemListPanelReturn -= UpdateMaterial;
        }
    }
	
	
	void AttrAtkSelectHanlder(GameObject go)
	{

		CardStrengthenRenderer(EnhanceType.ATTR_ATK);
	}
	void AttrDefSelectHanlder(GameObject go)
	{
		CardStrengthenRenderer(EnhanceType.ATTR_DEF);
	}
	void AttrHpSelectHanlder(GameObject go)
	{
		CardStrengthenRenderer(EnhanceType.ATTR_HP);
	}
	/// <summary>
	/// Goes through the SOURCE_CARD path, which leaves this page for the previous card list page.
	/// </summary>
	void CardSelectHanlder(GameObject go)
	{
		CardStrengthenRenderer(EnhanceType.SOURCE_CARD);
	}

    protected override void OnHideLater()
    {
        // Removes an in-progress enhance effect when the page finishes hiding.
        if (EffectObject != null)
            NGUITools.Destroy(EffectObject);

    }
    
    protected override void OnHide()
    {
        // Pairs with the subscription in CardEnhance so a hidden page gets no server responses.
        ModuleBase<CardModule>.Instance.OnCardEnhanceComplete -= OnEnhanceServerResponse;

        if (mResultObj != null)
        {
            NGUITools.DestroyImmediate(mResultObj);
        }
    }

    /// <summary>
    /// Central dispatcher for the icon clicks; it ignores everything while a result effect is
    /// shown.
    /// </summary>
    private void CardStrengthenRenderer(object data)
    {
        if (mResultObj != null)
        {
            return;
        }

        // Compares exact runtime types, so a boxed byte or int is rejected even though it holds
        // the same value.
        if (data.GetType() != typeof(EnhanceType))
            return;

        // A boxed enum can be unboxed to its underlying type, so (byte)data reads the EnhanceType
        // value directly.
        if ((byte)data == (byte)EnhanceType.ATTR_ATK ||
            (byte)data == (byte)EnhanceType.ATTR_DEF ||
            (byte)data == (byte)EnhanceType.ATTR_HP)
        {
            UpdateAttrData((EnhanceType)(byte)data);
        }
        else if ((byte)data == (byte)EnhanceType.MATERIAL_EQUIPMENT)
        {
            UpdateMaterialData();
        }
        else if ((byte)data == (byte)EnhanceType.SOURCE_CARD)
        {
            UpdateSourceCard(null);
        }
    }

    /// <summary>
    /// Leaves the focus at SOURCE_CARD; OnShow then focuses attack right after UpdateSourceCard
    /// returns.
    /// </summary>
    protected void ResetStrengthenData()
    {
        ResetMaterial();
        nowFocusAttrType = EnhanceType.SOURCE_CARD;
        NGUITools.SetActive(labelStrengthenMax.gameObject, false);
        NGUITools.SetActive(spriteStrengthenMax.gameObject, false);
        // textID 0 with zeroHide false shows the plain number "0".
        UpdateEnhanceLabel(labelCostGold, 0, 0, false);
        UpdateAttrFocusEffect();
        expProgressBar.value = 0;
        expProgressBarAfterExp.value = 0;
    }
    /// <summary>
    /// A null source means the card icon was clicked: control goes back to the card list opened in
    /// strengthen mode so another card can be picked.
    /// </summary>
    protected void UpdateSourceCard(CardItem source)
    {
        if (source != null)
        {
            sourceCardData = source;
            // The UID is kept separately because later lookups go through CardModule by UID rather
            // than through the possibly stale sourceCardData reference.
            sourceCardUID = sourceCardData.UniqueID;
            sourceCardIcon.UpdateValue(sourceCardData);
            strengthenATKIcon.UpdateValue(sourceCardData.EnhanceAtkInfo.n_ID, EnhanceType.ATTR_ATK);
            strengthenDEFIcon.UpdateValue(sourceCardData.EnhanceDefInfo.n_ID, EnhanceType.ATTR_DEF);
            strengthenHPIcon.UpdateValue(sourceCardData.EnhanceHPInfo.n_ID, EnhanceType.ATTR_HP);
            ResetStrengthenData();
        }
        else
        {
            Singleton<UIManager>.Instance.OpenPrevPage(new CardPanelOption() { Type = CardListType.Strngthen });
        }
    }

    /// <summary>
    /// The focus is set first because UpdateEXPandLV and UpdateGoldAndRate read nowFocusAttrType;
    /// rebuilding the cache from the refetched card also drops any row stepping left from a tween.
    /// </summary>
    protected void UpdateAttrData(EnhanceType eType)
    {
        nowFocusAttrType = eType;
        sourceCardData = ModuleBase<CardModule>.Instance.FindCardByUID(sourceCardData.UniqueID);
        cardDataCache = new CardDataCache(sourceCardData);
        UpdateEXPandLV();
        UpdateGoldAndRate();
        UpdateAttrFocusEffect();
    }

    /// <summary>
    /// Checks the focused attribute can still grow, then opens the item list with the current slots
    /// preselected.
    /// </summary>
    protected void UpdateMaterialData()
    {
        if (mResultObj != null)
        {
            return;
        }
        if (sourceCardUID == 0)
        {
            return;
        }
        CardItem card = ModuleBase<CardModule>.Instance.FindCardByUID(sourceCardUID);
        if (card == null)
        {
            return;
        }
        // With SOURCE_CARD focused enhanceInfo stays null, which leads to message 947.
        STRENGTHEN_INFO enhanceInfo = null;
        if (nowFocusAttrType == EnhanceType.ATTR_ATK)
        {
            enhanceInfo = card.EnhanceAtkInfo;
        }
        else if (nowFocusAttrType == EnhanceType.ATTR_DEF)
        {
            enhanceInfo = card.EnhanceDefInfo;
        }
        else if (nowFocusAttrType == EnhanceType.ATTR_HP)
        {
            enhanceInfo = card.EnhanceHPInfo;
        }
        if (enhanceInfo == null)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(947));
            return;
        }

        int nowExp = GetEnhanceExpByType(nowFocusAttrType);
        // The cap is the EXPERIENCE_MAX of the row chosen by config variable 79; the same cap is
        // used in AutoSelectMaterials and the max display.
        int maxExp = ConstDataUtil.GetEnhanceMaxExpByID(ConstDataUtil.GetIVariable(79)).n_EXPERIENCE_MAX;

        if (nowExp >= maxExp)
        {
            DNMTools.ShowMessage(2956);
            return;
        }

        // A row whose required strengthen level is above the card level blocks choosing materials;
        // OnStrengthenButton repeats this check.
        if (enhanceInfo.n_STRENGTHENLV > card.Level)
        {
            DNMTools.ShowMessage(2953);
            return;
        }

        // Used as a bitmask against item.Type in GetMaterialItemList and passed unchanged to
        // ItemModule's filter.
        int listBitEnhance = 767;
        ItemPanelShower config = new ItemPanelShower();
        config.listItem = GetMaterialItemList(listBitEnhance);
        config.listFilter = ModuleBase<ItemModule>.Instance.ListFilterItem(listBitEnhance, true);
        config.panelMode = ItemPanelMode.ENHANCE_MATERIAL_CHOICE;
        config.sortType = ModuleBase<ItemModule>.Instance.GetPanelSortType(ItemPanelMode.ENHANCE_MATERIAL_CHOICE);
        config.StrengthenAttrGold = enhanceInfo.n_STRENGTHENMONEY;
        // Preselects the current materials by unique ID so the list opens with them checked.
        foreach (var item in materialData)
        {
            if (item == null)
                continue;
            config.SelectedList.Add(item.m_iItemUniqueID);
        }

        // The selection comes back as a BackpackItem[] through OnShow, which calls this delegate
        // and clears it.
        OnItemListPanelReturn += UpdateMaterial;
        Singleton<UIManager>.Instance.OpenNextPage(UIName.ItemList, config);
    }

    /// <summary>
    /// Returns 0 for SOURCE_CARD and MATERIAL_EQUIPMENT.
    /// </summary>
    protected int GetEnhanceExpByType(EnhanceType type)
    {
        if (type == EnhanceType.ATTR_ATK)
            return sourceCardData.GetEnhanceAtkExp();
        if (type == EnhanceType.ATTR_DEF)
            return sourceCardData.GetEnhanceDefExp();
        if (type == EnhanceType.ATTR_HP)
            return sourceCardData.GetEnhanceHPExp();

        return 0;
    }

    /// <summary>
    /// The bar shows experience inside the current row's range, from the previous row's
    /// EXPERIENCE_MAX to this row's. Example: row 12 max 300, row 11 max 200, experience 250 gives
    /// 50 of 100 and a bar of 0.5. With materials worth 80 the after bar is full, the label reads
    /// 130/100, and the preview row comes from total experience 330, clamped first by the card
    /// level limit and then by the global cap row.
    /// </summary>
    protected void UpdateEXPandLV()
    {
        int currentExp = GetStrengthenExp(nowFocusAttrType, sourceCardData);
        STRENGTHEN_INFO currentEnhanceData = cardDataCache.GetStrengthenDatabyType(nowFocusAttrType);
        // Returns before any reset, so SOURCE_CARD focus leaves the display as it was.
        if (currentEnhanceData == null)
        {
            return;
        }

        ResetATTRandEXPandLV();

        // The cost is zeroed here; UpdateAttrData calls UpdateGoldAndRate right after this method
        // and writes the real cost.
        UpdateEnhanceLabel(labelCostGold, 0, 0, false);
        spriteAttrMask.gameObject.SetActive(true);
        spriteAttrMask2.gameObject.SetActive(false);
        spriteDirection.gameObject.SetActive(true);

        bool updateEnhanceLv = true;

        int addExp = GetMaterialItemExp();

        // No materials means no preview, and the after values show the next row ID.
        if (addExp == 0)
            updateEnhanceLv = false;

        int TotalExp = currentExp + addExp;

        int upMaxExp = 0;
        int downMaxExp = 0;
        // Both bounds come back 0 when the row is missing; the lower bound alone is 0 when there
        // is no previous row.
        GetExpDatabyStrengthenData(currentEnhanceData.n_ID,out upMaxExp,out downMaxExp);

        int showUpnum = upMaxExp - downMaxExp;
        int showMenum = currentExp - downMaxExp;
        // Clamped so experience below the row's lower bound shows as 0 rather than a negative
        // number.
        if (showMenum < 0) showMenum = 0;

        labelStrengthenEXP.text = ConstDataUtil.GetUIText(870, showMenum, showUpnum);
        // Skipped during a level-up step so the running TweenSlider keeps control of the bar.
        if (updateExpBar)
        {

            if (showUpnum < 0)
            {
                expProgressBar.value = 1;
            }
            else
            {
                expProgressBar.value = (float)showMenum / (float)showUpnum;
            }
        }

        labelAttrName.text = ConstDataUtil.GetAttrTitleByType(currentEnhanceData.n_ID, nowFocusAttrType);
        spriteAttrIconBefore.spriteName = ConstDataUtil.GetAttrIconNameWithCard(nowFocusAttrType);
        spriteAttrIconAfter.spriteName = ConstDataUtil.GetAttrIconNameWithCard(nowFocusAttrType);
        UpdateEnhanceLabel(labelAttrValueBefore, 863, ConstDataUtil.GetAttrValueByType(currentEnhanceData.n_ID, nowFocusAttrType));
        // The next row is taken as ID + 1, so these values assume consecutive row IDs; the preview
        // block below overwrites them when materials reach further.
        UpdateEnhanceLabel(labelAttrValueAfter, 863, ConstDataUtil.GetAttrValueByType(currentEnhanceData.n_ID + 1, nowFocusAttrType));
        labelAttrNameBefore.text = ConstDataUtil.GetAttrTitleByType(currentEnhanceData.n_ID, nowFocusAttrType);
        labelAttrNameAfter.text = ConstDataUtil.GetAttrTitleByType(currentEnhanceData.n_ID + 1, nowFocusAttrType);
        iconAttrBefore.UpdateValue(currentEnhanceData.n_ID, nowFocusAttrType);
        iconAttrAfter.UpdateValue(currentEnhanceData.n_ID + 1, nowFocusAttrType);
        expProgressBarAfterExp.value = 0;

        int nID = currentEnhanceData.n_ID;
        int nowGroup = currentEnhanceData.n_STRENGTHENGROUP;
        // Begin
        // Enhance case
        // 

        if (updateEnhanceLv)
        {

            spriteAttrMask.gameObject.SetActive(false);

            // Picks the row that total experience would reach; a null result leaves the
            // no-material display and skips the max check below.
            STRENGTHEN_INFO currentEnhanceLv = ConstDataUtil.GetEnhanceLevelByExp(TotalExp);

            if (currentEnhanceLv == null)
            {
                return;
            }

            // Two clamps in turn: the highest row allowed at the card's level, then the row from
            // table 67 chosen by config variable 79; whichever has the lower EXPERIENCE_MAX wins.
            STRENGTHEN_INFO maxEnahnceLvForCardLv = ConstDataUtil.GetEnhanceLimitRowByCardLv(sourceCardData.Level);

            if (currentEnhanceLv.n_EXPERIENCE_MAX > maxEnahnceLvForCardLv.n_EXPERIENCE_MAX)
            {
                currentEnhanceLv = maxEnahnceLvForCardLv;
            }

            STRENGTHEN_INFO maxEnahceLimit = ConstDataReader.Instance.GetRow<STRENGTHEN_INFO>(67, ConstDataUtil.GetIVariable(79));

            if (currentEnhanceLv.n_EXPERIENCE_MAX > maxEnahceLimit.n_EXPERIENCE_MAX)
            {
                currentEnhanceLv = maxEnahceLimit;
            }


            // The after bar and label stay in the current row's range rather than the target
            // row's, so the label can exceed the range while the bar is held at 1.
            if (showMenum + addExp >= showUpnum)
            {
                expProgressBarAfterExp.value = 1;
            }
            else
            {
                expProgressBarAfterExp.value = (float)(showMenum + addExp) / (float)showUpnum;
            }
            labelStrengthenEXP.text = ConstDataUtil.GetUIText(870, showMenum + addExp, showUpnum);

            // The after value and title change only when the preview moves past the current row;
            // otherwise they keep the ID + 1 values set above.
            if (currentEnhanceLv.n_ID != nID)
            {
                UpdateEnhanceLabel(labelAttrValueAfter, 863, ConstDataUtil.GetAttrValueByType(currentEnhanceLv.n_ID, nowFocusAttrType));
                labelAttrNameAfter.text = ConstDataUtil.GetAttrTitleByType(currentEnhanceLv.n_ID, nowFocusAttrType);
            }

            // All three attribute cases set the after icon to the preview row; other types cannot
            // reach here because currentEnhanceData is null for them.
            switch (nowFocusAttrType)
            {
                case EnhanceType.ATTR_ATK:
                    iconAttrAfter.UpdateValue(currentEnhanceLv.n_ID, nowFocusAttrType);
                    break;
                case EnhanceType.ATTR_DEF:
                    iconAttrAfter.UpdateValue(currentEnhanceLv.n_ID, nowFocusAttrType);
                    break;
                case EnhanceType.ATTR_HP:
                    iconAttrAfter.UpdateValue(currentEnhanceLv.n_ID, nowFocusAttrType);
                    break;

            }
            nowGroup = currentEnhanceLv.n_STRENGTHENGROUP;
        }

        // End
        // Enhance case
        // 

        // Begin
        // Enhance  max case
        // 

        int type = GetEnhanceExpByType(nowFocusAttrType);

        STRENGTHEN_INFO mType = ConstDataUtil.GetEnhanceLevelByExp(type);
        STRENGTHEN_INFO max = ConstDataUtil.GetEnhanceMaxExpByID(ConstDataUtil.GetIVariable(79));

        // The max state shows when experience reaches the cap row's EXPERIENCE_MAX or the current
        // row's group reaches config variable 79.
        if (type >= max.n_EXPERIENCE_MAX || mType.n_STRENGTHENGROUP >= ConstDataUtil.GetIVariable(79))
        {
            NGUITools.SetActive(labelStrengthenMax.gameObject, true);
            NGUITools.SetActive(spriteStrengthenMax.gameObject, true);
            spriteAttrMask2.gameObject.SetActive(true);
            spriteDirection.gameObject.SetActive(false);
            
        }
        
        // End
        // Enhance max case
        // 

        strengthenATKIcon.UpdateValue(sourceCardData.EnhanceAtkInfo.n_ID, EnhanceType.ATTR_ATK);
        strengthenDEFIcon.UpdateValue(sourceCardData.EnhanceDefInfo.n_ID, EnhanceType.ATTR_DEF);
        strengthenHPIcon.UpdateValue(sourceCardData.EnhanceHPInfo.n_ID, EnhanceType.ATTR_HP);
        // Cleared on every redraw, including the one at the start of each tween step, so a tap
        // only affects the step that follows it.
        bSkipTween = false;
    }

    /// <summary>
    /// The focused attribute is the only one unmasked; SOURCE_CARD masks all three, and
    /// MATERIAL_EQUIPMENT leaves the masks as they were.
    /// </summary>
    protected void UpdateAttrFocusEffect()
    {
        switch (nowFocusAttrType)
        {
            case EnhanceType.ATTR_ATK:
                NGUITools.SetActive(spriteAtkMask.gameObject, false);
                NGUITools.SetActive(spriteDefMask.gameObject, true);
                NGUITools.SetActive(spriteHpMask.gameObject, true);

                break;
            case EnhanceType.ATTR_DEF:
                NGUITools.SetActive(spriteAtkMask.gameObject, true);
                NGUITools.SetActive(spriteDefMask.gameObject, false);
                NGUITools.SetActive(spriteHpMask.gameObject, true);

                break;
            case EnhanceType.ATTR_HP:
                NGUITools.SetActive(spriteAtkMask.gameObject, true);
                NGUITools.SetActive(spriteDefMask.gameObject, true);
                NGUITools.SetActive(spriteHpMask.gameObject, false);
                break;
            case EnhanceType.SOURCE_CARD:
                NGUITools.SetActive(spriteAtkMask.gameObject, true);
                NGUITools.SetActive(spriteDefMask.gameObject, true);
                NGUITools.SetActive(spriteHpMask.gameObject, true);
                break;

        }
    }

    /// <summary>
    /// Sums each slot's per-unit strengthen value times its amount; slots whose item is no longer
    /// in the backpack add nothing. Example: value 10 times 3 plus value 25 times 1 gives 55.
    /// </summary>
    protected int GetMaterialItemExp()
    {

        int addExp = 0;
        foreach (var item in materialData)
        {
            if (item == null)
            {
                continue;
            }

            BackpackItem cardTemp = ModuleBase<ItemModule>.Instance.FindItemByUID(item.m_iItemUniqueID);

            if (cardTemp == null)
            {
                continue;
            }

            addExp += cardTemp.Data.n_STRENGTHEN_ITEM * item.m_iAmount;
        }
        return addExp;

    }

    protected void UpdateGoldAndRate()
    {
        STRENGTHEN_INFO atrrData = GetStrengthenAttr(nowFocusAttrType, sourceCardData);
        if (atrrData == null)
        {
            return;
        }
        int Gold = CalculateStrengthenGold(atrrData);
        UpdateEnhanceLabel(labelCostGold, 0, Gold);
    }

    /// <summary>
    /// Charges the row's per-material money for every unit placed, whatever the material. Example:
    /// STRENGTHENMONEY 100 with amounts 3 and 1 costs 400.
    /// </summary>
    protected int CalculateStrengthenGold(STRENGTHEN_INFO data)
    {
        int money = 0;
        foreach (var item in materialData)
        {
            if (item == null)
            {
                continue;
            }
            money += data.n_STRENGTHENMONEY * item.m_iAmount;
        }
        return money;
    }

    /// <summary>
    /// zeroHide with 0 blanks the label, a non-zero textID formats the value into that UI text,
    /// otherwise the bare number is shown.
    /// </summary>
    protected void UpdateEnhanceLabel(UILabel label, int textID, int value, bool zeroHide = false)
    {
        if (zeroHide && value == 0)
        {
            label.text = string.Empty;
        }
        else if (textID != 0)
        {
            label.text = ConstDataUtil.GetUIText(textID, value);
        }
        else
        {
            label.text = value.ToString();
        }
    }

    /// <summary>
    /// More than five entries are rejected as a whole and the previous slots are kept; a null entry
    /// leaves its slot empty but keeps the others at their own positions.
    /// </summary>
    protected void UpdateMaterial(BackpackItem[] materials)
    {
        if (materials.Length > STRENGTHEN_GROUP_NUM)
        {
            Debug.Log("Too many materials");
            return;
        }

        ResetMaterial();

        for (int i = 0; i < materials.Length; ++i)
        {
            if (materials[i] == null)
                continue;

            materialEquipment[i].ItemID = materials[i].ItemID;
            TradeItemInfo temp = new TradeItemInfo();
            temp.m_iItemUniqueID = materials[i].UniqueID;
            temp.m_iItemID = materials[i].ItemID;
            // A SellStack of 0 counts as one unit.
            temp.m_iAmount = materials[i].SellStack == 0 ? (short)1 : materials[i].SellStack;
            materialData[i] = temp;
            labelMaterialNum[i].text = temp.m_iAmount.ToString();
            
        }
        
        // Redraws the preview and the cost with the new slots.
        UpdateAttrData(nowFocusAttrType);
    }

    /// <summary>
    /// Reads the card's own enhance rows, not the cache; a null card gives null.
    /// </summary>
    protected STRENGTHEN_INFO GetStrengthenAttr(EnhanceType type, CardItem cardData)
    {
        if (cardData != null)
        {
            switch (type)
            {
                case EnhanceType.ATTR_ATK: return cardData.EnhanceAtkInfo;
                case EnhanceType.ATTR_DEF: return cardData.EnhanceDefInfo;
                case EnhanceType.ATTR_HP: return cardData.EnhanceHPInfo;
            }
        }

        return null;
    }

    

    /// <summary>
    /// A null card or non-attribute type gives 0.
    /// </summary>
    protected int GetStrengthenExp(EnhanceType type, CardItem cardData)
    {
        if (cardData != null)
        {
            switch (type)
            {
                case EnhanceType.ATTR_ATK: return cardData.GetEnhanceAtkExp();
                case EnhanceType.ATTR_DEF: return cardData.GetEnhanceDefExp();
                case EnhanceType.ATTR_HP: return cardData.GetEnhanceHPExp();
            }
        }

        return 0;
    }
    
    // Reset material renderer and its data
    public void ResetMaterial ()
    {
        for (int i = 0; i < STRENGTHEN_GROUP_NUM; ++i)
        {
            materialData[i] = null;
            labelMaterialNum[i].text = string.Empty;
            materialEquipment[i].ItemID = 0;
            materialEquipment[i].Invalidate(false);
        }
    }


    public void ResetATTRandEXPandLV()
    {
        NGUITools.SetActive(labelStrengthenMax.gameObject, false);
        NGUITools.SetActive(spriteStrengthenMax.gameObject, false);
        expProgressBar.value = 0;
        expProgressBarAfterExp.value = 0;

    }

    /// <summary>
    /// Returns null for a non-positive mask or an empty inventory; an item qualifies when any type
    /// bit overlaps the mask and it has a non-zero strengthen value.
    /// </summary>
    private List<BackpackItem> GetMaterialItemList(int totalListType)
    {
        if (totalListType <= 0)
        {
            return null;
        }
        if (ModuleBase<ItemModule>.Instance.ItemList == null
            || ModuleBase<ItemModule>.Instance.ItemList.Count <= 0)
        {
            return null;
        }

        List<BackpackItem> itemList = new List<BackpackItem>();

        foreach (var item in ModuleBase<ItemModule>.Instance.ItemList)
        {
            if (item == null)
                continue;

            if ((totalListType & (int)item.Type) > 0)
            {
                if (item.StrengthenItem == 0)
                {
                    continue;
                }
                itemList.Add(item);
            }
        }
        return itemList;
    }

    /** Button Delegate Methods **/
    public void OnStrengthenButton(GameObject go)
    {
        if (mResultObj != null)
        {
            return;
        }

        if (sourceCardUID == 0)
        {
            DNMTools.ShowMessage(2950);
            return;
        }

        if (nowFocusAttrType == EnhanceType.SOURCE_CARD)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(881));
            return;
        }

        bool bExist = false;

        foreach (var item in materialData)
        {
            if (item != null)
            {
                bExist = true;
                break;
            }
        }
        
        if (!bExist)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(528));
            return;
        }

        CardItem card = ModuleBase<CardModule>.Instance.FindCardByUID(sourceCardUID);

        if (card == null)
        {
            DNMTools.ShowMessage(2950);
            return;
        }

        STRENGTHEN_INFO atrrData = GetStrengthenAttr(nowFocusAttrType, card);

        if (atrrData == null)
        {
            return;
        }

        // The gold test uses the card's current row, the same figure UpdateGoldAndRate displays.
        int Gold = CalculateStrengthenGold(atrrData);

        if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold < Gold)
        {
            DNMTools.ShowMessage(2954);
            return;
        }

        if (atrrData.n_STRENGTHENLV > card.Level)
        {
            DNMTools.ShowMessage(2953);
            return;
        }
        
        List<BackpackItem> materialItemList = new List<BackpackItem>();

        foreach (var item in materialData)
        {
            if (item == null)
                continue;
            materialItemList.Add(ModuleBase<ItemModule>.Instance.FindItemByUID(item.m_iItemUniqueID));
        }
        
        // High-level materials open a confirmation popup whose confirm button calls CardEnhance;
        // otherwise CardEnhance runs at once with a null view.
        List<BackpackItem> warningList = DNMTools.FindWarningCardOrItem(materialItemList);

		if (warningList.Count > 0)
		{
			var data = new HighLevelCardOrItemWarningSubPanelController.Data {
				ResultListData = warningList.ConvertAll<object>((x) => x),
				OnConfirmButtonClicked = CardEnhance,
				ReplaceDescription = ConstDataUtil.GetUIText(833),
			};
			Singleton<UIManager>.Instance.Popup(UIName.HighLevelCardOrItemWarning, data, false, false, false);
		}
		else 
		{
			CardEnhance(null);
		}          
    }

    /// <summary>
    /// The view argument is not used; the focus maps to the protocol's attack, defense or HP type
    /// and only filled slots are sent, in slot order.
    /// </summary>
    public void CardEnhance(UIView view)
    {
        CardEnhanceType type = CardEnhanceType.ATK;

        if (nowFocusAttrType != EnhanceType.ATTR_ATK &&
            nowFocusAttrType != EnhanceType.ATTR_DEF &&
            nowFocusAttrType != EnhanceType.ATTR_HP
            )
            return;

        if (nowFocusAttrType == EnhanceType.ATTR_ATK)
        {
            type = CardEnhanceType.ATK;
        }
        else if (nowFocusAttrType == EnhanceType.ATTR_DEF)
        {
            type = CardEnhanceType.DEF;
        }
        else if (nowFocusAttrType == EnhanceType.ATTR_HP)
        {
            type = CardEnhanceType.HP;
        }
        List<TradeItemInfo> tempInfo = new List<TradeItemInfo>();

        foreach (var temp in materialData)
        {
            if (temp == null)
                continue;

            tempInfo.Add(temp);
        }
        
		// The handler is added here and removed in OnHide; any earlier subscription is removed
		// first so repeated enhances while the screen stays open keep a single one.
		ModuleBase<CardModule>.Instance.OnCardEnhanceComplete -= OnEnhanceServerResponse;
		ModuleBase<CardModule>.Instance.OnCardEnhanceComplete += OnEnhanceServerResponse;
        ModuleBase<CardModule>.Instance.CommandEnhance(sourceCardData, tempInfo, type);

        // The starting bar fraction is read right after the command from the cached row and the
        // card's experience. Example: experience 250 between 200 and 300 gives 0.5.
        STRENGTHEN_INFO currentEnhanceData = cardDataCache.GetStrengthenDatabyType(nowFocusAttrType);

        if (currentEnhanceData == null)
        {
            return;
        }

        int upMaxExp = 0;
        int downMaxExp = 0;
        GetExpDatabyStrengthenData(currentEnhanceData.n_ID, out upMaxExp, out downMaxExp);

        int showUpnum = upMaxExp - downMaxExp;
        int showMenum = GetNowStrengthenExpbyType(nowFocusAttrType) - downMaxExp;
        startBarValue = (float)showMenum / (float)showUpnum;
    }

	/// <summary>
	/// A response of 0 plays nothing and leaves clicks enabled; any other value disables clicks
	/// until OnFusionComplete.
	/// </summary>
	public		void	OnEnhanceServerResponse(byte type)
	{
        if (type == 0)
        {
            return;
        }
        
		UIHelper.UseClick = false;
        successType = type;
        if (EffectObject != null)
            NGUITools.Destroy(EffectObject);

        var effect = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_013_FX_09"), true, false);
        if (effect != null) {
            EffectObject = NGUITools.AddChild(FxSetObject, effect);
            if (EffectObject != null) {
                EffectObject.transform.localPosition = new Vector3(-324f, -102f, 0f);
                // Looks for children named "1" to "5"; a missing child leaves that slot's entries
                // as they were.
                for (int i = 1; i <= STRENGTHEN_GROUP_NUM; ++i) {
                    var evolveInEffect = EffectObject.FindInChild(i.ToString());
					if (evolveInEffect == null) continue;
					evolveEffects[i - 1] = evolveInEffect.GetComponent<TweenEffect>();
					materialTween[i - 1] = evolveInEffect.GetComponentInChildren<TweenNull>();
                }
            }

            // Every material tween clears the slots when it finishes.
            for (int i = 0; i < materialTween.Length; ++i) {
                materialTween[i].SetOnFinished(ResetMaterial);
            }
        }

        bool bReported = false;
        // Only slots that hold a material and have an effect play; the first one found carries the
        // OnFusionComplete callback so completion runs once.
        for (int i = 1; i <= STRENGTHEN_GROUP_NUM; ++i) {
            if (materialData[i - 1] != null && evolveEffects[i - 1] != null) {
                // Only the first slot that holds a material and has an effect reports completion.
                if (!bReported)
                {
                    bReported = true;
                    evolveEffects[i - 1].Execute(OnFusionComplete);
                }
                else
                    evolveEffects[i - 1].Execute(null);
            }
        }
	}

    /// <summary>
    /// Re-enables clicks, shows the result effect picked by successType, arms the touch button,
    /// then captures the card into newDataCache and starts the bar animation.
    /// </summary>
    public void OnFusionComplete(IOperation op)
    {
        UIHelper.UseClick = true;
        
        GameObject result = null;
        if (successType == 1)
        {
            result = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_013_FX_10"), true, false);
        }
        else if (successType == 2)
        {
            result = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_013_FX_11"), true, false);
        }
        else if (successType == 3)
        {
            result = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_013_FX_12"), true, false);
        }
        
        mResultObj = NGUITools.AddChild(FxSetObject, result);
        if (successType == 1)
        {
            mResultObj.transform.localPosition = new Vector3(-183.23f, 82.2f, -3.263741f);
        }
        else if (successType == 2 || successType == 3)
        {
            mResultObj.transform.localPosition = new Vector3(-265, 15.19997f, -3.263741f);
        }
        NGUITools.SetActive(touchScreenBtn, true);
        // TouchScreen removes this handler again, so one subscription exists per result.
        UIEventListener.Get(touchScreenBtn).onClick += TouchScreen;

        NGUITools.Destroy(EffectObject);

        // Snapshot of the card after the enhance; TweenExp compares its row with cardDataCache to
        // decide how many level steps to animate.
        newDataCache = new CardDataCache(sourceCardData);
        TweenExp(null);
    }

    /// <summary>
    /// Ends the result state so input works again, and asks TweenExp to finish quickly.
    /// </summary>
    protected void TouchScreen(GameObject go)
    {
        if (mResultObj != null)
        {
            NGUITools.DestroyImmediate(mResultObj);
        }
        UIEventListener.Get(touchScreenBtn).onClick -= TouchScreen;
        NGUITools.SetActive(touchScreenBtn, false);

        bSkipTween = true;
    }

    private void TweenLvUpFinished()
    {
        TweenExp(null);
    }

    /// <summary>
    /// Each call either animates one level up or the final position. Example: rows 12 to 14: step
    /// one runs 0.5 to 1 and moves the cache to 13, step two runs 0 to 1 and moves it to 14, then
    /// the final tween runs 0 to the fraction within row 14 and finishes with UpdateEXPandLV.
    /// </summary>
    private void TweenExp(IOperation operation)
    {
        STRENGTHEN_INFO currentEnhanceData = cardDataCache.GetStrengthenDatabyType(nowFocusAttrType);
        STRENGTHEN_INFO results = newDataCache.GetStrengthenDatabyType(nowFocusAttrType);

        if (currentEnhanceData == null || results == null)
        {
            return;
        }

        if (results.n_ID > currentEnhanceData.n_ID && !bSkipTween)
        {
            updateExpBar = false;
            UpdateEXPandLV();
            spriteAttrMask.gameObject.SetActive(false);
            spriteAttrMask2.gameObject.SetActive(false);
            int nID = currentEnhanceData.n_ID + 1;
            // Advances the cache by exactly one ID, then reloads its rows; both calls are needed
            // for the next comparison.
            cardDataCache.SetEnhanceIDbyType(nowFocusAttrType, nID);
            cardDataCache.UpdateStrengthenData();
            
            TweenSlider slider = TweenSlider.Begin(expProgressBar.gameObject, 0.4f, 1);
            slider.enabled = true;
            slider.from = startBarValue;
            // The one-shot delegate calls TweenExp again when this step ends, giving the
            // step-by-step chain.
            EventDelegate.Add(slider.onFinished, TweenLvUpFinished, true);
            startBarValue = 0;
        }
        else
        {
            int upMaxExp = 0;
            int downMaxExp = 0;
            GetExpDatabyStrengthenData(results.n_ID, out upMaxExp, out downMaxExp);

            int showUpnum = upMaxExp - downMaxExp;
            int showMenum = GetNowStrengthenExpbyType(nowFocusAttrType) - downMaxExp;
            float pos = (float)showMenum / (float)showUpnum;

            // The cache now equals the new snapshot and bar updates are allowed again, so the
            // closing UpdateEXPandLV draws the final state.
            cardDataCache = newDataCache;
            updateExpBar = true;
            // A tap on the result shortens the final tween from 0.4 to 0.2 seconds.
            TweenSlider slider = TweenSlider.Begin(expProgressBar.gameObject, bSkipTween == true ? 0.2f : 0.4f, pos);
            slider.enabled = true;
            slider.from = startBarValue;
            EventDelegate.Add(slider.onFinished, UpdateEXPandLV, true);
        }
    }

    /// <summary>
    /// Gives the row's experience range: its own EXPERIENCE_MAX as the upper bound and row id - 1's
    /// as the lower; this assumes consecutive IDs.
    /// </summary>
    public void GetExpDatabyStrengthenData(int id, out int upMaxExp, out int downMaxExp)
    {
        upMaxExp = 0;
        downMaxExp = 0;

        STRENGTHEN_INFO value = (STRENGTHEN_INFO)ConstDataUtil.GetRowData(ConstDataTables.STRENGTHEN_INFO, id);
        STRENGTHEN_INFO lastValue = (STRENGTHEN_INFO)ConstDataUtil.GetRowData(ConstDataTables.STRENGTHEN_INFO, id - 1);

        if (value == null)
        {
            return;
        }

        upMaxExp = value.n_EXPERIENCE_MAX;
        if (lastValue != null)
        {
            downMaxExp = lastValue.n_EXPERIENCE_MAX;
        }
    }

    /// <summary>
    /// Same result as GetEnhanceExpByType: 0 for non-attribute types.
    /// </summary>
    public int GetNowStrengthenExpbyType(EnhanceType eType)
    {

        if (eType == EnhanceType.ATTR_ATK) return sourceCardData.GetEnhanceAtkExp();
        if (eType == EnhanceType.ATTR_DEF) return sourceCardData.GetEnhanceDefExp();
        if (eType == EnhanceType.ATTR_HP) return sourceCardData.GetEnhanceHPExp();

        return 0;

    }

    /// <summary>
    /// Clears the slots and fills them greedily by intensity from 1 up to config variable 305. At
    /// each intensity it first takes items of type 512 at the next intensity (except at the last
    /// one), then the three classes in nItemClassArray at the current one, stopping once all five
    /// slots are full. Example with a top intensity of 3: (2, 512), intensity 1 classes, (3, 512),
    /// intensity 2 classes, then intensity 3 classes.
    /// </summary>
    public void AutoSelectMaterials(GameObject go)
    {
        if (nowFocusAttrType == EnhanceType.SOURCE_CARD)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(881));
            return;
        }

        int nowExp = GetEnhanceExpByType(nowFocusAttrType);
        int maxExp = ConstDataUtil.GetEnhanceMaxExpByID(ConstDataUtil.GetIVariable(79)).n_EXPERIENCE_MAX;

        if (nowExp >= maxExp)
        {
            DNMTools.ShowMessage(2956);
            return;
        }

        STRENGTHEN_INFO enhanceInfo = cardDataCache.GetStrengthenDatabyType(nowFocusAttrType);
        if (enhanceInfo.n_STRENGTHENLV > sourceCardData.Level)
        {
            DNMTools.ShowMessage(2953);
            return;
        }

        ResetMaterial();
        int nIndex = 0;
        ItemType[] nItemClassArray = new ItemType[] { 
                                            (ItemType.EQUIPMENT | ItemType.RING_SLOT | ItemType.RING_SLOT),
                                            (ItemType.SUB_SKILL_SLOT),
                                            (ItemType.ENHANCE_STONE) };

        for (int nIntensity = 1; nIntensity <= ConstDataUtil.GetIVariable(305); ++nIntensity)
        {
            if (nIntensity != ConstDataUtil.GetIVariable(305))
            {
                nIndex = AddMaterialbyItemData(nIntensity + 1, (ItemType)512, nIndex);
            }
            foreach (ItemType nItemType in nItemClassArray)
            {
                nIndex = AddMaterialbyItemData(nIntensity, nItemType, nIndex);
            }

            if (nIndex >= STRENGTHEN_GROUP_NUM)
                break;
        }

        UpdateAttrData(nowFocusAttrType);
    }

    /// <summary>
    /// Scans the backpack in list order, skipping non-materials, locked items and ones already in a
    /// slot; a match takes the whole stack and returns the next free index.
    /// </summary>
    protected int AddMaterialbyItemData(int nIntensity,ItemType nItemType, int nIndex)
    {
        foreach (var backpackitem in ModuleBase<ItemModule>.Instance.ItemList)
        {
            if (backpackitem.StrengthenItem <= 0)
            {
                continue;
            }

            if (backpackitem.IsLock)
            {
                continue;
            }

            if(IsMaterialExist(backpackitem.UniqueID))
            {
                continue;
            }

            if (backpackitem.Data.n_INTENSITY == nIntensity &&
                (backpackitem.Type & nItemType) != ItemType.NONE)
            {
                TradeItemInfo temp = new TradeItemInfo();
                temp.m_iItemUniqueID = backpackitem.UniqueID;
                temp.m_iItemID = backpackitem.ItemID;
                temp.m_iAmount = backpackitem.StackNum;
                materialData[nIndex] = temp;
                labelMaterialNum[nIndex].text = temp.m_iAmount.ToString();
				materialEquipment[nIndex].ItemID = backpackitem.ItemID;
				// SellStack is set to the full stack so UpdateMaterial reads the same amount when
				// the selection comes back from the item list.
				backpackitem.SellStack = backpackitem.StackNum;
                ++nIndex;
            }

            if (nIndex >= STRENGTHEN_GROUP_NUM)
            {
                return nIndex;
            }
        }
        return nIndex;
    }

    /// <summary>
    /// Auto-select fills slots from index 0 without gaps, so the first empty slot means no later
    /// slot holds anything and the search can stop.
    /// </summary>
    protected bool IsMaterialExist(long uniqueID)
    {
        foreach (var data in materialData)
        {
            if (data == null)
            {
                return false;//先插满
            }

            if (data.m_iItemUniqueID == uniqueID)
            {
                return true;
            }
        }

        return false;
    }
}

/*
 * Shows a card's stats before and after raising its rarity by one, lists the card and item
 * materials that step needs, and sends the evolve command. Show stores its data and runs a
 * fade-in; after it, the 2D info is filled and, only when Root3D has no children yet, a 3D scene
 * and an effect prefab are loaded through a MultiLoader, with isLoaded holding back CheckCreated
 * until that load ends or fails. Hide fades in, turns both roots off, fades out and only then
 * calls the base Hide. Materials come from ComposeData, read from a compose-group row for the next
 * rarity, and the two fertilizer updates set the flags that gate the confirm button and the
 * precheck. A successful evolve plays the effect, clears the picked materials and redraws
 * everything at the card's new rarity.
 */
using UnityEngine;
using System.Collections.Generic;
using Galnevia.Common;

public class CardEvolvePanelController : UIViewContainer
{
    /// <summary>
    /// Widgets for one side of the before/after comparison, serializable so the inspector fills it
    /// as a nested object.
    /// </summary>
    [System.Serializable]
    public class EvolveCardStatUI
    {
        public UILabel atkLabel;
        public UILabel defLabel;
        public UILabel hpLabel;
        public UILabel costLabel;
        public UILabel maxLabel;

        public GameObject gradeObject;
        public GameObject[] gradeObjects;

        public GameObject actorPortraitPoint;
        public Actor3DLoader actorLoader;

        /// <summary>
        /// Null data blanks the five labels, hides every grade marker and leaves the portrait
        /// alone. With updateActor false the loader loads the card; with true the actor already
        /// loaded plays its attack animation instead.
        /// </summary>
        public void UpdateInfo(CardItem cardData, bool updateActor = false)
        {
            if (cardData == null)
            {
                atkLabel.text = string.Empty;
                defLabel.text = string.Empty;
                hpLabel.text = string.Empty;
                costLabel.text = string.Empty;
                maxLabel.text = string.Empty;
            }
            else
            {
                atkLabel.text = cardData.Attack.ToString();
                defLabel.text = cardData.Defence.ToString();
                hpLabel.text = cardData.HealthPoint.ToString();
                costLabel.text = cardData.Cost.ToString();
                maxLabel.text = cardData.MaxLevel.ToString();
                if (maxLabel != null)
                {
                    maxLabel.effectStyle = UILabel.Effect.None;
                    maxLabel.color = new Color(0, 0, 0);
                }
            }
            // gradeObject works as a switch: the markers are only updated while it is active. With
            // Rare 3 and five markers, markers 0 to 2 are turned on and 3 and 4 off.
            if (NGUITools.GetActive(gradeObject))
            {
                for (int i = 0; i < gradeObjects.Length; i++)
                {
                    if (cardData != null && i < cardData.Rare)
                    {
                        NGUITools.SetActive(gradeObjects[i], true);
                    }
                    else
                    {
                        NGUITools.SetActive(gradeObjects[i], false);
                    }
                }
            }
            // The portrait is only touched when its anchor is active and there is a card to show.
            if (NGUITools.GetActive(actorPortraitPoint.gameObject) && cardData != null)
            {
                if (updateActor)
                {
                    // When n_TEXTURES is -1 the loaded content takes the new rarity as its Grade
                    // directly, without a reload, before the attack animation starts.
                    if (cardData.Data.n_TEXTURES == -1)
                        actorLoader.Content.Grade = cardData.Rare;
                    playATKAnimation(actorLoader);
                }
                else
                {
                    actorLoader.Load(cardData, true);
                }
            }
        }

        /// <summary>
        /// Puts the actor back into its ready animation; setup2DInfo calls this for both sides on
        /// every show.
        /// </summary>
        public void RestartAnimation()
        {
            if (NGUITools.GetActive(actorPortraitPoint.gameObject) && actorLoader != null)
            {
                actorLoader.CurrentAnimate = ActorAnimation.RDY;
            }
        }

        void playATKAnimation(Actor3DLoader loader)
        {
            loader.CurrentAnimate = ActorAnimation.ATK;
        }
    }

    public EvolveCardStatUI beforeEvolveUI;
    public EvolveCardStatUI afterEvolveUI;

    public UILabel goldCostLabel;

    public UIButton confirmButton;

    /// <summary>
    /// Material card slots; only the first composeData.needQuantity of them are used and the rest
    /// are hidden.
    /// </summary>
    public CardEvolveFertilizerUI[] cardFertilizers;
    /// <summary>
    /// Slot 0 shows materialA and slot 1 materialB; any further slot gets id 0 and is hidden.
    /// </summary>
    public CardEvolveFertilizerUI[] itemFertilizers;

    public UIEffect FadeEffect;
    public GameObject Root3D;
    public GameObject Root2D;
    public GameObject afterEvolveInfoObject;

    /// <summary>
    /// Text ids passed to ConstDataUtil.GetUIText.
    /// </summary>
    const int TEXT_ATK = 92;
    const int TEXT_DEF = 93;
    const int TEXT_HP = 94;
    const int TEXT_LV = 95;
    const int TEXT_COST = 97;
    const int TEXT_MAXLV = 786;
    const int TEXT_GOLD_COST = 562;
    const int TEXT_CHANGE = 566;
    const int TEXT_NOT_ENOUGH_CARD = 567;
    const int TEXT_RARE_CARD = 1090;

    /// <summary>
    /// Scene instance cloned under Root3D once loading completes; destroyed in CloseResource.
    /// </summary>
    GameObject Scene3D;
    /// <summary>
    /// Fetches the scene prefab and the evolve effect; the effect is read back from its cache when
    /// an evolve succeeds.
    /// </summary>
    MultiLoader Loader = new MultiLoader();

    /// <summary>
    /// The card being evolved. It is kept across shows, so show data that is neither a CardItem nor
    /// a CardItem[] redraws the last card.
    /// </summary>
    CardItem refCard;
    /// <summary>
    /// Picked material cards, one slot per needed card. Null means the next
    /// UpdateCardFertilizerInfo fills it automatically from the candidates.
    /// </summary>
    CardItem[] refSelectedCards;
    /// <summary>
    /// Set by UpdateInfo for the next rarity and compared with the player's gold in
    /// EvolveStartPrecheck.
    /// </summary>
    int goldCost;

    /// <summary>
    /// Rebuilt on every UpdateFertilizerInfo; every material method and ChooseCardFertilizer read
    /// it.
    /// </summary>
    ComposeData composeData;

    Color normalColor = new Color(1, 1, 1);
    Color disableColor = new Color(0.5f, 0.5f, 0.5f);
    /// <summary>
    /// Both must be true for the confirm button to be enabled and for the precheck to pass.
    /// </summary>
    bool hasCardFertilizer = false;
    bool hasItemFertilizer = false;
    /// <summary>
    /// Identity value whose owned cards are always added as material candidates, and whose first
    /// table entry gives the default icon for AllowMultipurpose.
    /// </summary>
    const int MULTIPURPOSE_IDENTITY = 5;
    const int MAX_EFFECT = 8;

    /// <summary>
    /// Bit flags held in composeData.evolutionNeed; several may be set at once, e.g. 0x03 means
    /// SameID and SameRole, and each set flag adds its own matching cards to the candidates. -1 is
    /// the value ComposeData writes when there is no next step.
    /// </summary>
    public enum EvolutionNeed
    {
        NotAvailable = -1,
        None = 0x00,
        SameID = 0x01,
        SameRole = 0x02,
        SameIntensity = 0x04,
        SameMagicArea = 0x08,
        AllowMultipurpose = 0x10,
    }
    /// <summary>
    /// Requirements for going from the card's current rarity to the next one.
    /// </summary>
    public struct ComposeData
    {
        public int evolutionNeed;
        public int needQuantity;
        /// <summary>
        /// 道具A
        /// </summary>
        public int materialA;
        /// <summary>
        /// 道具A数量
        /// </summary>
        public int numberA;
        /// <summary>
        /// 道具B
        /// </summary>
        public int materialB;
        /// <summary>
        /// 道具B数量
        /// </summary>
        public int numberB;

        /// <summary>
        /// Columns are picked by the target rarity: a card at Rare 2 reads n_EVOLUTION_NEED_3,
        /// n_NEED_QUANTITY_3 and so on. With no row, or when the card is already at MaxRare, every
        /// field is -1, which hides the card slots and, since materialId is not above 0, the item
        /// slots.
        /// </summary>
        public ComposeData(CardItem itemData)
        {
            DataRow rowData = ConstDataUtil.GetRowData(itemData.Data.n_COMPOSE_GROUP);
            if (rowData != null && itemData.Rare < itemData.MaxRare)
            {
                int rare = itemData.Rare + 1;
                this.evolutionNeed = rowData.Field<int>("n_EVOLUTION_NEED_" + rare);
                this.needQuantity = rowData.Field<int>("n_NEED_QUANTITY_" + rare);
                this.materialA = rowData.Field<int>("n_MATERIAL_A_" + rare);
                this.numberA = rowData.Field<int>("n_NUMBER_A_" + rare);
                this.materialB = rowData.Field<int>("n_MATERIAL_B_" + rare);
                this.numberB = rowData.Field<int>("n_NUMBER_B_" + rare);
            }
            else
            {
                this.evolutionNeed = -1;
                this.needQuantity = -1;
                this.materialA = -1;
                this.numberA = -1;
                this.materialB = -1;
                this.numberB = -1;
            }
        }
    }

    private bool isLoaded = false;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(564);
        }
    }

    /// <summary>
    /// Kept by Hide and handed to base.Hide only after both fade steps finish, since the fade
    /// callbacks receive only an IOperation.
    /// </summary>
    bool mIsImmediately;
    System.Action<UIView> mCallback;
    /// <summary>
    /// Show data, read later by setup2DInfo once the fade-in is done.
    /// </summary>
    object mInfo;


    protected override void OnReset()
    {

    }

    /// <summary>
    /// isLoaded is cleared before base.Show so CheckCreated reports not ready until the asset load
    /// settles.
    /// </summary>
    public override void Show(object data, System.Action<UIView> callback, bool useTransition)
    {
        mInfo = data;
        isLoaded = false;
        base.Show(data, callback, useTransition);
        ShowFadeIn();
    }

    //當動畫顯示結束後才告訴UIManager顯示已經結束
    public override bool CheckCreated()
    {
        //判斷是否加載完成才會通知外面UI顯示完成
        return base.CheckCreated() && isLoaded;
    }

    #region 顯示UI動畫
    /// <summary>
    /// Both roots stay hidden while the fade covers the screen; without a FadeEffect the finish
    /// handler runs at once, in this same call.
    /// </summary>
    private void ShowFadeIn()
    {
        NGUITools.SetActive(Root3D, false);
        NGUITools.SetActive(Root2D, false);

        if (FadeEffect != null)
        {
            NGUITools.SetActive(FadeEffect.gameObject, true);
            FadeEffect.IsReverse = false;
            FadeEffect.Execute(OnShowFadeInFinished);
        }
        else
        {
            OnShowFadeInFinished(null);
        }
        Debug.Log("Enter ShowFadeIn");
    }

    /// <summary>
    /// A child under Root3D means an earlier show already cloned the scene, so the panel is ready
    /// at once; otherwise the loader callbacks set isLoaded and start the fade-out.
    /// </summary>
    private void OnShowFadeInFinished(IOperation operation)
    {
        Debug.Log("enter OnShowFadeInFinished");
        NGUITools.SetActive(Root3D, true);
        NGUITools.SetActive(Root2D, true);

        setup2DInfo();
        if (Root3D.transform.childCount == 0)
        {
            LoadAssetData();
        }
        else
        {
            isLoaded = true;
            ShowFadeOut();
        }
    }

    /// <summary>
    /// A CardItem becomes the new target with materials picked automatically; a CardItem[] is taken
    /// as the material picks for the current refCard and only the materials are redrawn, with
    /// lockHighRare false so high-rarity picks are not flagged; any other data redraws the last
    /// refCard.
    /// </summary>
    void setup2DInfo()
    {
        if (this.mInfo is CardItem)
        {
            refCard = this.mInfo as CardItem;
            if (refCard == null)
            {
                return;
            }
            // Cleared so UpdateCardFertilizerInfo picks materials anew for this card.
            refSelectedCards = null;
            UpdateInfo(false);
        }
        else if (this.mInfo is CardItem[])
        {
            refSelectedCards = this.mInfo as CardItem[];
            if (refSelectedCards == null)
            {
                return;
            }
            UpdateFertilizerInfo(false);
        }
        else if (refCard != null)
        {
            refSelectedCards = null;
            UpdateInfo(false);
        }
        beforeEvolveUI.RestartAnimation();
        afterEvolveUI.RestartAnimation();
    }

    /// <summary>
    /// The reverse fade runs with no callback; nothing waits for it.
    /// </summary>
    private void ShowFadeOut()
    {
        Debug.Log("enter ShowFadeOut");
        if (FadeEffect != null)
        {
            NGUITools.SetActive(FadeEffect.gameObject, true);
            FadeEffect.IsReverse = true;
            FadeEffect.Execute();
        }
    }
    #endregion

    #region 隱藏UI動畫

    /// <summary>
    /// base.Hide is not called here; it runs from OnHideFadeOutFinished after the fade-in and
    /// fade-out both finish.
    /// </summary>
    public override void Hide(bool isImmediately, System.Action<UIView> callback = null)
    {
        mIsImmediately = isImmediately;
        mCallback = callback;
        HideFadeIn();
    }

    private void HideFadeIn()
    {
        Debug.Log("enter HideFadeIn");
        if (FadeEffect != null)
        {
            NGUITools.SetActive(FadeEffect.gameObject, true);
            FadeEffect.IsReverse = false;
            FadeEffect.Execute(OnHideFadeInFinished);
        }
        else
        {
            OnHideFadeInFinished(null);
        }

    }

    /// <summary>
    /// The roots are turned off while the fade covers the screen, so the panel vanishes behind it.
    /// </summary>
    private void OnHideFadeInFinished(IOperation operation)
    {
        Debug.Log("enter OnHideFadeInFinished");
        NGUITools.SetActive(Root2D, false);
        NGUITools.SetActive(Root3D, false);
        HideFadeOut();
    }

    private void HideFadeOut()
    {
        Debug.Log("enter HideFadeOut");
        if (FadeEffect != null)
        {
            NGUITools.SetActive(FadeEffect.gameObject, true);
            FadeEffect.IsReverse = true;
            FadeEffect.Execute(OnHideFadeOutFinished);
        }
        else
        {
            OnHideFadeOutFinished(null);
        }
    }

    private void OnHideFadeOutFinished(IOperation operation)
    {
        Debug.Log("enter OnHideFadeOutFinished");
        base.Hide(mIsImmediately, mCallback);
    }
    #endregion

    /// <summary>
    /// Confirm goes to the precheck, each card slot's change button opens the card list, and each
    /// item slot gets an empty click handler.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(confirmButton.gameObject).onClick += EvolveStartPrecheck;

        for (int i = 0; i < cardFertilizers.Length; i++)
        {
            UIEventListener.Get(cardFertilizers[i].ChangeButton.gameObject).onClick += ChooseCardFertilizer;
        }

        for (int i = 0; i < itemFertilizers.Length; i++)
        {
            UIEventListener.Get(itemFertilizers[i].gameObject).onClick += OnItemFertilizerClick;
        }
    }

    /// <summary>
    /// Drops the evolve subscription in case a result is still pending, then stops the loader and
    /// destroys the cloned scene.
    /// </summary>
    void OnDestroy()
    {
        ModuleBase<CardModule>.Instance.OnCardEvolveComplete -= HandleOnCardEvolveComplete;
        CloseResource();
    }

    /// <summary>
    /// Static, so the effect path is built once for the type.
    /// </summary>
    static string evolveFxPrefabPath = AssetHelper.GetFX("U_MAIN_038_FX_01");

    /// <summary>
    /// Checks run in order and the first failure stops: loaders still busy (silent), card already
    /// at MaxRare, gold below goldCost, materials missing, then party cost. Example: a party
    /// costing 48 with MaxCost 50, and a card going from cost 10 to 13, gives 48 + 3 = 51 &gt; 50,
    /// so a confirmation opens whose first button calls EvolveStart and whose second has no
    /// callback set here.
    /// </summary>
    void EvolveStartPrecheck(GameObject go)
    {
        if (!beforeEvolveUI.actorLoader.IsDone || !afterEvolveUI.actorLoader.IsDone)
            return;

        if (refCard.Rare >= refCard.MaxRare)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(822));
            return;
        }

        if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold < goldCost)
        {
            DNMTools.ShowMessage(1554);
            return;
        }

        if (!hasCardFertilizer || !hasItemFertilizer)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(820));
            return;
        }

        bool overCost = false;
        int refOldCost = refCard.Cost;
        // The cost difference is added to each party's cost without checking whether that party
        // holds the card.
        int refNewCost = ConstDataUtil.GetCardCostByID(refCard.CardID, refCard.Rare + 1);
        foreach (PartyItem item in ModuleBase<PartyModule>.Instance.PartyList)
        {
            if (item.Cost + (refNewCost - refOldCost) > ModuleBase<PlayerDataModule>.Instance.MaxCost)
            {
                overCost = true;
                break;
            }
        }
        if (overCost)
        {
            ButtonParam yesParam = new ButtonParam();
            yesParam.buttonText = ConstDataUtil.GetUIText(522);
            yesParam.buttonCallback = EvolveStart;

            ButtonParam noParam = new ButtonParam();
            noParam.buttonText = ConstDataUtil.GetUIText(523);

            MessageBoxShower shower = new MessageBoxShower(ConstDataUtil.GetUIText(961), new ButtonParam[] { yesParam, noParam });
            shower.SetTitle(ConstDataUtil.GetUIText(960), Color.red);
            Singleton<UIManager>.Instance.Popup(UIName.CheckBox, shower, false, false, false);
        }
        else
        {
            EvolveStart(go);
        }
    }

    /// <summary>
    /// Unloads, removes both handlers and destroys the cloned scene.
    /// </summary>
    void CloseResource()
    {
        Loader.UnloadAndStop(false);
        Loader.OnComplete -= OnLoaderComplete;
        Loader.OnError -= OnLoaderError;

        GameObject.Destroy(Scene3D);
    }

    /// <summary>
    /// Handlers are attached before Start so completion or error reaches them; both paths go into
    /// the same load.
    /// </summary>
    private void LoadAssetData()
    {
        Loader.OnComplete += OnLoaderComplete;
        Loader.OnError += OnLoaderError;

        Loader.AddRelativePath(GachaEffectController.ScenePrefabPath);
        Loader.AddRelativePath(evolveFxPrefabPath);
        Loader.Start(1);
    }

    /// <summary>
    /// The as cast gives null when the cached object is not a T.
    /// </summary>
    private T GetLoaderContent<T>(string path) where T : class
    {
        return Loader.GetContentFromCache(path) as T;
    }

    /// <summary>
    /// Setting isLoaded lets CheckCreated pass; the cloned scene under Root3D makes later shows
    /// skip loading.
    /// </summary>
    private void OnLoaderComplete()
    {
        isLoaded = true;

        GameObject prefab_S3D = GetLoaderContent<GameObject>(GachaEffectController.ScenePrefabPath);

        Scene3D = DNMTools.ClonePrefabToParent(prefab_S3D, Root3D);
        ShowFadeOut();
    }

    /// <summary>
    /// A failed load still marks the panel loaded and fades out so the show can finish; no scene is
    /// cloned, so Root3D stays without it.
    /// </summary>
    private void OnLoaderError(string path, string errorLog)
    {
        isLoaded = true;

        Loader.Stop();
        Debug.LogWarning(errorLog);
        ShowFadeOut();
    }

    /// <summary>
    /// The before side uses the card as it is. The after side briefly raises refCard's rarity by
    /// one to read the next stats and gold cost, then lowers it again. Example: at Rare 2 the card
    /// is set to 3, gold comes from EVOLUTION_MONEY_3 and turns red when above the player's gold,
    /// then the card goes back to 2.
    /// </summary>
    void UpdateInfo(bool updateActor = false)
    {
        if (refCard == null)
        {
            return;
        }
        beforeEvolveUI.UpdateInfo(refCard, updateActor);

        if (refCard.Rare < refCard.MaxRare)
        {
            afterEvolveInfoObject.SetActive(true);
            // The gold key uses the raised rarity, so the lookup must come before the restore;
            // skipping the restore would leave the card one rarity higher.
            refCard.UpdateRare((int)refCard.Rare + 1);
            afterEvolveUI.UpdateInfo(refCard, updateActor);
            goldCost = ConstDataUtil.GetIVariable("EVOLUTION_MONEY_" + refCard.Rare);
            goldCostLabel.text = goldCost.ToString();
            goldCostLabel.color = goldCost > ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold ? Color.red : Color.white;
            refCard.UpdateRare((int)refCard.Rare - 1);
        }
        else
        {
            goldCostLabel.text = "0";
            afterEvolveInfoObject.SetActive(false);
        }

        // lockHighRare is true here, so automatic picks at or above the high-rarity threshold are
        // flagged.
        UpdateFertilizerInfo(true);
    }

    /// <summary>
    /// composeData must be rebuilt first, since both material updates read it.
    /// </summary>
    void UpdateFertilizerInfo(bool lockHighRare = true)
    {
        if (refCard == null)
        {
            return;
        }

        composeData = new ComposeData(refCard);
        hasCardFertilizer = UpdateCardFertilizerInfo(lockHighRare);
        hasItemFertilizer = UpdateItemFertilizerInfo();
        confirmButton.isEnabled = hasCardFertilizer && hasItemFertilizer;
    }

    /// <summary>
    /// Candidates are idle, unprotected owned cards matching each set flag (same id, role,
    /// intensity or magic area), every other such card for AllowMultipurpose, and always the
    /// multipurpose-identity cards, with duplicates skipped. Each flag also paints the used slots
    /// with a grey default icon, a later flag overwriting an earlier one. A null refSelectedCards
    /// is filled with the first needQuantity candidates in list order before the slots are drawn.
    /// </summary>
    public bool UpdateCardFertilizerInfo(bool lockHighRare = true)
    {
        bool hasMaterial = true;
        bool hasExtraCard = false;

        // No next step: every card slot is hidden and the result is false.
        if (composeData.evolutionNeed == -1)
        {
            hasMaterial = false;
            for (int i = 0; i < cardFertilizers.Length; i++)
            {
                NGUITools.SetActive(cardFertilizers[i].cardSprite.gameObject, false, false);
                NGUITools.SetActive(cardFertilizers[i].ChangeButton.gameObject, false, false);
                NGUITools.SetActive(cardFertilizers[i].lvLabel.gameObject, false, false);
            }
        }
        else
        {
            List<CardItem> tempCardList = new List<CardItem>();

            if ((composeData.evolutionNeed & (int)EvolutionNeed.SameID) == (int)EvolutionNeed.SameID)
            {
                List<CardItem> tempCardList1 = ModuleBase<CardModule>.Instance.GetCardListByCardID(refCard.CardID, refCard);
                for (int i = 0; i < tempCardList1.Count; i++)
                {
                    // Only unprotected cards in the IDLE state are eligible, and Contains keeps a
                    // card that matches several flags from being added twice.
                    if ((!tempCardList1[i].CardProtected) &&
                        (tempCardList1[i].State == CardState.IDLE) &&
                        (!tempCardList.Contains(tempCardList1[i])))
                    {
                        tempCardList.Add(tempCardList1[i]);
                    }
                }

                for (int i = 0; i < cardFertilizers.Length; i++)
                {
                    if (i >= composeData.needQuantity) break;
                    cardFertilizers[i].cardSprite.UpdateValue(refCard.CardID);
                    cardFertilizers[i].cardSprite.IconColor = disableColor;
                }
            }
            if ((composeData.evolutionNeed & (int)EvolutionNeed.SameRole) == (int)EvolutionNeed.SameRole)
            {
                List<CardItem> tempCardList2 = ModuleBase<CardModule>.Instance.GetCardListByRole(refCard.Data.n_IDENTITY, refCard);
                for (int i = 0; i < tempCardList2.Count; i++)
                {
                    if ((!tempCardList2[i].CardProtected) &&
                        (tempCardList2[i].State == CardState.IDLE) &&
                        (!tempCardList.Contains(tempCardList2[i])))
                    {
                        tempCardList.Add(tempCardList2[i]);
                    }
                }

                int defaultCardID = GetFirstCardIDFromConstDataByEvolutionNeed(EvolutionNeed.SameRole, refCard.Data);
                for (int i = 0; i < cardFertilizers.Length; i++)
                {
                    if (i >= composeData.needQuantity) break;
                    cardFertilizers[i].cardSprite.UpdateValue(defaultCardID);
                    cardFertilizers[i].cardSprite.IconColor = disableColor;
                }
            }
            if ((composeData.evolutionNeed & (int)EvolutionNeed.SameIntensity) == (int)EvolutionNeed.SameIntensity)
            {
                List<CardItem> tempCardList3 = ModuleBase<CardModule>.Instance.GetCardListByIntensity(refCard.Data.n_INTENSITY, refCard);
                for (int i = 0; i < tempCardList3.Count; i++)
                {
                    if ((!tempCardList3[i].CardProtected) &&
                        (tempCardList3[i].State == CardState.IDLE) &&
                        (!tempCardList.Contains(tempCardList3[i])))
                    {
                        tempCardList.Add(tempCardList3[i]);
                    }
                }

                int defaultCardID = GetFirstCardIDFromConstDataByEvolutionNeed(EvolutionNeed.SameIntensity, refCard.Data);
                for (int i = 0; i < cardFertilizers.Length; i++)
                {
                    if (i >= composeData.needQuantity) break;
                    cardFertilizers[i].cardSprite.UpdateValue(defaultCardID);
                    cardFertilizers[i].cardSprite.IconColor = disableColor;
                }
            }
            if ((composeData.evolutionNeed & (int)EvolutionNeed.SameMagicArea) == (int)EvolutionNeed.SameMagicArea)
            {
                List<CardItem> tempCardList4 = ModuleBase<CardModule>.Instance.GetCardListByMagicArea(refCard.MagicField, refCard);
                for (int i = 0; i < tempCardList4.Count; i++)
                {
                    if ((!tempCardList4[i].CardProtected) &&
                        (tempCardList4[i].State == CardState.IDLE) &&
                        (!tempCardList.Contains(tempCardList4[i])))
                    {
                        tempCardList.Add(tempCardList4[i]);
                    }
                }

                int defaultCardID = GetFirstCardIDFromConstDataByEvolutionNeed(EvolutionNeed.SameMagicArea, refCard.Data);
                for (int i = 0; i < cardFertilizers.Length; i++)
                {
                    if (i >= composeData.needQuantity) break;
                    cardFertilizers[i].cardSprite.UpdateValue(defaultCardID);
                    cardFertilizers[i].cardSprite.IconColor = disableColor;
                }
            }
            if ((composeData.evolutionNeed & (int)EvolutionNeed.AllowMultipurpose) == (int)EvolutionNeed.AllowMultipurpose)
            {
                List<CardItem> tempCardList5 = ModuleBase<CardModule>.Instance.CardList;
                for (int i = 0; i < tempCardList5.Count; i++)
                {
                    // CardList is every owned card, so the target card itself is skipped here.
                    if (tempCardList5[i] == refCard) continue;
                    if ((!tempCardList5[i].CardProtected) &&
                        (tempCardList5[i].State == CardState.IDLE) &&
                        (!tempCardList.Contains(tempCardList5[i])))
                    {
                        tempCardList.Add(tempCardList5[i]);
                    }
                }

                // 无限制的任何卡，默认显示一个公用卡芙露。
                int defaultCardID = GetFirstCardIDFromConstDataByEvolutionNeed(EvolutionNeed.AllowMultipurpose, refCard.Data);
                for (int i = 0; i < cardFertilizers.Length; i++)
                {
                    if (i >= composeData.needQuantity) break;
                    cardFertilizers[i].cardSprite.UpdateValue(defaultCardID);
                    cardFertilizers[i].cardSprite.IconColor = disableColor;
                }
            }
            {
                // This block sits outside any flag test, so multipurpose-identity cards are always
                // candidates.
                List<CardItem> tempCardList5 = ModuleBase<CardModule>.Instance.GetCardListByIdentity(MULTIPURPOSE_IDENTITY, refCard);
                for (int i = 0; i < tempCardList5.Count; i++)
                {
                    if ((!tempCardList5[i].CardProtected) &&
                        (tempCardList5[i].State == CardState.IDLE) &&
                        (!tempCardList.Contains(tempCardList5[i])))
                    {
                        tempCardList.Add(tempCardList5[i]);
                    }
                }
            }

            // True when there are alternatives to swap in, e.g. needQuantity 2 with 3 candidates.
            hasExtraCard = tempCardList.Count > composeData.needQuantity;

            if (refSelectedCards == null)
            {
                // With need 3 and only 2 candidates, slots 0 and 1 are filled and slot 2 stays
                // null, which later shows the not-enough text and fails the check.
                refSelectedCards = new CardItem[composeData.needQuantity];
                for (int i = 0, max = Mathf.Min(refSelectedCards.Length, tempCardList.Count); i < max; i++)
                {
                    refSelectedCards[i] = tempCardList[i];
                }
            }

            bool hasSelectedHighRare = false;
            for (int i = 0; i < cardFertilizers.Length; i++)
            {
                // Slots past the required count are hidden entirely.
                if (i >= composeData.needQuantity)
                {
                    NGUITools.SetActive(cardFertilizers[i].cardSprite.gameObject, false, false);
                    NGUITools.SetActive(cardFertilizers[i].ChangeButton.gameObject, false, false);
                    NGUITools.SetActive(cardFertilizers[i].extraLabel.gameObject, false, false);
                    NGUITools.SetActive(cardFertilizers[i].lvLabel.gameObject, false, false);
                }
                else
                {
                    if (i < refSelectedCards.Length && refSelectedCards[i] != null)
                    {
                        // The threshold is the EVOLUTION_S_CHARACTER variable. When flagged, the
                        // slot shows a warning and the whole check fails, so an automatic
                        // high-rarity pick blocks evolving until the picks arrive as an array,
                        // which is drawn with lockHighRare false.
                        if (lockHighRare && refSelectedCards[i].Rare >= ConstDataUtil.GetIVariable("EVOLUTION_S_CHARACTER"))
                        {
                            NGUITools.SetActive(cardFertilizers[i].extraLabel.gameObject, true, false);
                            cardFertilizers[i].extraLabel.text = ConstDataUtil.GetUIText(TEXT_RARE_CARD);
                            hasSelectedHighRare = true;
                        }
                        else
                        {
                            NGUITools.SetActive(cardFertilizers[i].extraLabel.gameObject, false, false);
                        }
                        NGUITools.SetActive(cardFertilizers[i].cardSprite.gameObject, true, false);
                        NGUITools.SetActive(cardFertilizers[i].lvLabel.gameObject, true, false);
                        cardFertilizers[i].cardSprite.UpdateValue(refSelectedCards[i]);
                        cardFertilizers[i].cardSprite.IconColor = normalColor;
                        cardFertilizers[i].lvLabel.text = ConstDataUtil.GetUIText(1120, refSelectedCards[i].Level);
                        // hasSelectedHighRare carries over to later slots. With need 2, exactly 2
                        // candidates and slot 0 flagged, both slots get a change button; if only
                        // slot 1 is flagged, slot 0 gets none.
                        if (hasExtraCard || (hasSelectedHighRare && tempCardList.Count == composeData.needQuantity))
                        {
                            NGUITools.SetActive(cardFertilizers[i].ChangeButton.gameObject, true, false);
                            cardFertilizers[i].buttonLabel.text = ConstDataUtil.GetUIText(TEXT_CHANGE);
                        }
                        else
                        {
                            NGUITools.SetActive(cardFertilizers[i].ChangeButton.gameObject, false, false);
                        }
                    }
                    else
                    {
                        // Empty slot: it shows the not-enough text with a greyed icon and no
                        // change or level display.
                        NGUITools.SetActive(cardFertilizers[i].extraLabel.gameObject, true);
                        cardFertilizers[i].extraLabel.text = ConstDataUtil.GetUIText(TEXT_NOT_ENOUGH_CARD);

                        cardFertilizers[i].cardSprite.IconColor = disableColor;
                        NGUITools.SetActive(cardFertilizers[i].ChangeButton.gameObject, false);
                        NGUITools.SetActive(cardFertilizers[i].lvLabel.gameObject, false, false);
                    }
                }
            }
            // Any empty slot, including those left null when candidates run short, blocks evolving.
            if (System.Array.IndexOf(refSelectedCards, null) >= 0)
            {
                hasMaterial = false;
            }
            if (hasSelectedHighRare)
            {
                hasMaterial = false;
            }
            // Covers a picked array shorter than the required count.
            if (refSelectedCards.Length < composeData.needQuantity)
            {
                hasMaterial = false;
            }
        }

        return hasMaterial;
    }

    /// <summary>
    /// Label reads owned/needed: owning 3 of 5 shows 3/5, greys the icon and fails. An id of 0 or
    /// less hides the slot. The cardSprite is only turned on while every slot checked so far has
    /// had enough.
    /// </summary>
    public bool UpdateItemFertilizerInfo()
    {
        bool hasMaterial = true;
        for (int i = 0; i < itemFertilizers.Length; i++)
        {
            int materialId = 0;
            int materialNum = 0;
            switch (i)
            {
                case 0:
                    materialId = composeData.materialA; materialNum = composeData.numberA; break;
                case 1:
                    materialId = composeData.materialB; materialNum = composeData.numberB; break;
            }
            if (materialId > 0)
            {
                NGUITools.SetActive(itemFertilizers[i].gameObject, true, false);
                itemFertilizers[i].cardSprite.Type = DNMIcon.IconType.ITEM;
                itemFertilizers[i].cardSprite.UpdateValue(materialId);

                BackpackItem item = ModuleBase<ItemModule>.Instance.FindItemByID(materialId);
                if (item == null)
                {
                    hasMaterial = false;
                    itemFertilizers[i].buttonLabel.text = 0 + "/" + materialNum;
                    itemFertilizers[i].cardSprite.IconColor = disableColor;
                }
                else
                {
                    if (item.StackNum < materialNum)
                    {
                        itemFertilizers[i].cardSprite.IconColor = disableColor;
                        hasMaterial = false;
                    }
                    else
                    {
                        itemFertilizers[i].cardSprite.IconColor = normalColor;
                    }
                    itemFertilizers[i].buttonLabel.text = item.StackNum + "/" + materialNum;
                }
                if (hasMaterial)
                {
                    NGUITools.SetActive(itemFertilizers[i].cardSprite.gameObject, true, false);
                }
            }
            else
            {
                NGUITools.SetActive(itemFertilizers[i].gameObject, false, false);
            }
        }
        return hasMaterial;
    }

    /// <summary>
    /// The handler is both subscribed to the event and passed as the command's callback; it
    /// unsubscribes itself on its first run. Confirm and change buttons, and UIHelper.UseClick,
    /// stay off until the result arrives.
    /// </summary>
    public void EvolveStart(GameObject go)
    {
        ModuleBase<CardModule>.Instance.OnCardEvolveComplete += HandleOnCardEvolveComplete;
        ModuleBase<CardModule>.Instance.CommandEvolve(refCard, new List<CardItem>(refSelectedCards), HandleOnCardEvolveComplete);
        confirmButton.isEnabled = false;
        EnableCardsChangeButton(false);
    }

    /// <summary>
    /// On success the effect is cloned under this panel; if the clone fails or has no TweenNull the
    /// finish runs at once, otherwise when the tween ends. Failure only re-enables the buttons; on
    /// success they stay off until OnEvolveComplete redraws.
    /// </summary>
    void HandleOnCardEvolveComplete(bool success)
    {
        ModuleBase<CardModule>.Instance.OnCardEvolveComplete -= HandleOnCardEvolveComplete;
        if (success)
        {
            GameObject EffectA = DNMTools.ClonePrefabToParent(GetLoaderContent<GameObject>(evolveFxPrefabPath), gameObject);
            if (EffectA == null)
            {
                OnEvolveComplete();
                return;
            }
            // The effect takes Root3D's layer and is placed at local z 100.
            NGUITools.SetLayer(EffectA, Root3D.layer);
            Vector3 localPos = EffectA.transform.localPosition;
            localPos.z = 100;
            EffectA.transform.localPosition = localPos;
            TweenNull Effect = EffectA.GetComponent<TweenNull>();
            if (Effect == null)
            {
                OnEvolveComplete();
            }
            else
            {
                // The true argument registers the delegate as one-shot, so it runs once.
                EventDelegate.Add(Effect.onFinished, OnEvolveComplete, true);
            }
            DNMTools.AddFXEffectAutoDestroy(EffectA);
        }
        else
        {
            confirmButton.isEnabled = true;
            EnableCardsChangeButton(true);
        }
    }

    /// <summary>
    /// Also sets the shared UIHelper.UseClick flag; only change buttons that are active are
    /// touched.
    /// </summary>
    void EnableCardsChangeButton(bool bEnable)
    {
        UIHelper.UseClick = bEnable;

        //更改按鈕也可以使用
        for (int i = 0; i < cardFertilizers.Length; i++)
        {
            if (cardFertilizers[i] != null && NGUITools.GetActive(cardFertilizers[i].ChangeButton))
            {
                cardFertilizers[i].ChangeButton.isEnabled = bEnable;
            }
        }
    }

    /// <summary>
    /// Clearing the picks makes the redraw choose fresh materials from the remaining cards;
    /// UpdateInfo(true) plays the attack animation and shows the new rarity and next step.
    /// </summary>
    void OnEvolveComplete()
    {
        refSelectedCards = null;
        EnableCardsChangeButton(true);
        UpdateInfo(true);

        //結算PartyOverCost
        if (ModuleBase<PartyModule>.Instance.CheckPartyOverCost())
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(851),
                ConstDataUtil.GetUIText(183), null);
        }
    }

    /// <summary>
    /// Opens the card list as the next page, filtered to match the set flags, allowing up to
    /// needQuantity picks, preselecting the current picks and leaving out the target card.
    /// </summary>
    void ChooseCardFertilizer(GameObject go)
    {
        CardPanelOption option = new CardPanelOption();

        option.Type = CardListType.EvolveMaterial;
        option.MaxSelectedNum = composeData.needQuantity;
        option.CheckLock = true;
        option.CheckParty = true;
        option.CheckAgent = true;
        if ((composeData.evolutionNeed & (int)EvolutionNeed.SameID) == (int)EvolutionNeed.SameID)
        {
            option.ShowID = refCard.CardID;
        }
        if ((composeData.evolutionNeed & (int)EvolutionNeed.SameRole) == (int)EvolutionNeed.SameRole)
        {
            option.ShowRole = refCard.Data.n_IDENTITY;
        }
        if ((composeData.evolutionNeed & (int)EvolutionNeed.SameIntensity) == (int)EvolutionNeed.SameIntensity)
        {
            option.ShowIntensity = refCard.Data.n_INTENSITY;
        }
        if ((composeData.evolutionNeed & (int)EvolutionNeed.SameMagicArea) == (int)EvolutionNeed.SameMagicArea)
        {
            option.ShowMagicArea = refCard.MagicField;
        }
        // Multipurpose cards are offered whether or not that flag is set.
        option.AllowMultiPurpose = true;
        if (refSelectedCards != null)
        {
            List<long> cardList = new List<long>();
            for (int i = 0; i < refSelectedCards.Length; i++)
            {
                cardList.Add(refSelectedCards[i].UniqueID);
            }
            option.SelectedList = cardList;
        }
        if (refCard != null)
        {
            List<long> cardList = new List<long>();
            cardList.Add(refCard.UniqueID);
            option.ExcludeList = cardList;
        }
        Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, option);
    }

    void OnItemFertilizerClick(GameObject go)
    {
    }

    /// <summary>
    /// Scans table 2 in order and returns the id of the first card sharing the given attribute with
    /// data, 0 when the table is missing or nothing matches; SameID and any other value return
    /// data's own id.
    /// </summary>
    private int GetFirstCardIDFromConstDataByEvolutionNeed(EvolutionNeed evolutionType, CARD_DATA data)
    {
        DataTable cardMaster = ConstDataReader.Instance.GetTable(2);
        if (cardMaster == null) return 0;
        int cardID = 0;
        switch (evolutionType)
        {
            case EvolutionNeed.SameRole:
                foreach (CARD_DATA item in cardMaster)
                {
                    if (item == null) continue;
                    if (data.n_IDENTITY == item.n_IDENTITY)
                    {
                        cardID = item.n_ID;
                        break;
                    }
                }
                break;
            case EvolutionNeed.SameIntensity:
                foreach (CARD_DATA item in cardMaster)
                {
                    if (item == null) continue;
                    if (data.n_INTENSITY == item.n_INTENSITY)
                    {
                        cardID = item.n_ID;
                        break;
                    }
                }
                break;
            case EvolutionNeed.SameMagicArea:
                foreach (CARD_DATA item in cardMaster)
                {
                    if (item == null) continue;
                    if (data.n_MAGICAREA == item.n_MAGICAREA)
                    {
                        cardID = item.n_ID;
                        break;
                    }
                }
                break;
            case EvolutionNeed.AllowMultipurpose:
                foreach (CARD_DATA item in cardMaster)
                {
                    if (item == null) continue;
                    if (item.n_IDENTITY == MULTIPURPOSE_IDENTITY)
                    {
                        cardID = item.n_ID;
                        break;
                    }
                }
                break;
            default:
                cardID = data.n_ID;
                break;
        }

        return cardID;
    }
}

/*
 * Drives the gacha screen. Show requests gacha info and gallery data, and CheckCreated reports the
 * view ready only after both replies arrive. Choosing a gacha type runs a chain: the setting
 * request, then the record request, then the layout reset and UpdateInfo, which fills the banner,
 * message, prices, buy buttons and the card preview carousel. Buying goes through a confirmation
 * dialog, then a GachaReq. A successful reply plays the effect (or pops the result straight away),
 * after which the result popup opens and the current type is reloaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Gacha;
using DivinaMProtocol.Common;

public class GachaPanelController:UIViewContainer {

    private const string ICON_DIAMOND = "U_MAIN_025_FUN_02";
    private const string ICON_FP = "U_MAIN_025_FUN_03";
    private const string ICON_CP = "U_MAIN_043_01_02_02";
    private const string ONE_BUTTON_DIAMOND = "U_MAIN_020_GACHA_1_1";
    private const string ONE_BUTTON_FP = "U_MAIN_020_GACHA_2_1";
    private const string ONE_BUTTON_CP = "U_MAIN_020_GACHA_3_1";
    private const string MULTI_BUTTON_DIAMOND = "U_MAIN_020_GACHA_1_2";
    private const string MULTI_BUTTON_FP = "U_MAIN_020_GACHA_2_2";
    private const string MULTI_BUTTON_CP = "U_MAIN_020_GACHA_3_2";
	private const int MAX_BANNER_IMAGE_NUM=5;

    public UITable viewTable;
	public GameObject bannerView;
	public UIItemList gachaTypeSelector;
	public UIButton buyOneBtn;
	public UIButton buyMultiBtn;
    public UISprite buyOneBtnIcon;
    public UISprite buyMultiBtnIcon;
	public DNMText probabilityField;	
	public GachaPreviewController previewGacha;
	public GameObject gachaPreviewGroup;
	public UIListBase gachaRecordList;
	public GameObject gachaRecordTitle;

	public GameObject MessageGroup;
	public UILabel messageField;
	public UIImageBanner banner;

	public UILabel buyOneLabel;
	public UILabel buyMultiLabel;
    public UILabel buyOneTimesLabel;
    public UILabel buyMultiTimesLabel;

	public GameObject feverPointView;

	public GachaEffectController gachaEffect;
	public GachaResultListController gachaResultList;
	public GachaResultListController gachaResultListOneItem;
    public GachaCardResultListController gachaCardResultList;
	public GachaCardResultListController gachaCardResultListOneItem;

    public UIButton nextTypeBtn;
    public UIButton prevTypeBtn;
    public UIGridList previewDataList;
    public UIButton nextPreviewBtn;
    public UIButton prevPreivewBtn;
    public UITextureLoader welcomeImage;
    public UIView gachaInfoView;

    public GameObject mainView;
	public GameObject subtitle;

    /// <summary>
    /// Rest position of gachaInfoView, recorded in Awake and restored before each reload so a
    /// scrolled panel starts from the top again.
    /// </summary>
    private Vector3 OriginalPos;

    public override string Title {
        get {
            return ConstDataUtil.GetUIText(658);
        }
    }

    /// <summary>
    /// Set by the gacha-info reply; CheckCreated also waits on isGalleryUpdated.
    /// </summary>
    private bool isUpdated = false;
    
    private GachaActivityItem currentInfo;
    private GachaSetting currentSetting;
    
    /// <summary>
    /// Width of the price icon as laid out in the prefab; UpdateInfo rescales both price sprites to
    /// it after swapping them.
    /// </summary>
    private int defaultIconWidth;
    private ColorController buyOneColorController;
    private ColorController buyMultiColorController;
    /// <summary>
    /// Handlers and cached values are set up before base.Awake runs.
    /// </summary>
    protected override void Awake() {
        gachaTypeSelector.PositionChangedEvent += UpdateButtons;
        gachaTypeSelector.OnDataProviderChaged += UpdateButtons;
        previewDataList.OnSelectionChanged += PreviewGachaChangedHandler;
		EventDelegate.Add(buyOneBtn.onClick, BuyOneBtnClickHandler);
		EventDelegate.Add(buyMultiBtn.onClick, BuyMultiBtnHandler);
        EventDelegate.Add(nextTypeBtn.onClick, NextTypeBtnClickHandler);
        EventDelegate.Add(prevTypeBtn.onClick, PrevTypeBtnClickHandler);
        EventDelegate.Add(nextPreviewBtn.onClick, NextPreviewBtnClickHandler);
        EventDelegate.Add(prevPreivewBtn.onClick, PrevPreviewBtnClickHandler);
        OriginalPos = gachaInfoView.transform.localPosition;
        defaultIconWidth = buyOneBtnIcon.width;
        buyOneColorController=buyOneBtn.GetComponent<ColorController>();
        // Either button may lack a ColorController; UpdateInfo checks for null before using it.
        buyMultiColorController=buyMultiBtn.GetComponent<ColorController>();
        base.Awake();
    }
    private void OnSlideLeft(){
        NextPreviewBtnClickHandler();
    }
    private void OnSlideRight() {
        PrevPreviewBtnClickHandler();
    }
    


    private void NextTypeBtnClickHandler() {
        gachaTypeSelector.MoveToNext(true);
    }
    private void PrevTypeBtnClickHandler() {
        gachaTypeSelector.MoveToPrevious(true);
    }
    private void NextPreviewBtnClickHandler() {
        // Moves the preview one card to the right. At the last card nothing happens and no load
        // handler is added.
        int index = previewDataList.SelectedIndex + 1;
        if (index < previewDataList.DataProvider.Count) {
            // Subscribed only on button navigation, so the voice in PreviewLoadEndHandler plays
            // for stepped-to cards and not for the first card shown by UpdateInfo. The handler
            // removes itself after one call.
            previewGacha.LoadCompleteEvent += PreviewLoadEndHandler;
            previewDataList.SelectedIndex = index;
        }
    }
    private void PrevPreviewBtnClickHandler() {
        int index = previewDataList.SelectedIndex - 1;
        if (index >= 0) {
            previewGacha.LoadCompleteEvent += PreviewLoadEndHandler;
            previewDataList.SelectedIndex = index;
        }
    }
    private void PreviewGachaChangedHandler() {
        DNMTools.StopVoice();
        previewGacha.Data = previewDataList.SelectedItem;
    }

	private void GachaTypeChangedHandler() {
        DNMTools.StopVoice();
        LoadGachaData();
	}
    private void LoadGachaData() {
        // The loading overlay opened here is closed in RetrieveGachaSetting. It is opened again
        // before the record request and closed in GetGachaRecordHandler.
        Singleton<UIManager>.Instance.Open(UIName.Loading);
        gachaInfoView.Hide(true);
        // An active SpringPanel would keep moving the view, so it is turned off before the
        // position and clip offset are reset.
        SpringPanel test = gachaInfoView.GetComponent<SpringPanel>();
        if (test != null)
            test.enabled = false;
        gachaInfoView.transform.localPosition = OriginalPos;
        gachaInfoView.Panel.clipOffset = Vector2.zero;
        // currentInfo is read from the selector here and used by every later step of the chain,
        // including the buy handlers.
        currentInfo = (GachaActivityItem)gachaTypeSelector.SelectedItem;
		subtitle.SetActive(false);
		HideBanner();
        welcomeImage.UnloadAndStop();
        GetGachaSettingReq req = new GetGachaSettingReq();
        req.activityID = currentInfo.ActivityID;
        Singleton<GameServerService>.Instance.SendCommand(req, RetrieveGachaSetting);
    }
    private void RetrieveGachaSetting(ServerServiceEvent evt) {
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);
        // A reply that is null or not a GetGachaSettingRes clears the records and setting, then
        // still lays out and fills the view from currentInfo alone.
        if(evt.data!=null && evt.data is GetGachaSettingRes) {
            GetGachaSettingRes res= evt.data as GetGachaSettingRes;
            currentSetting = res.gachaSetting;
            // Only a valid setting goes on to fetch the records for the activity's group;
            // GetGachaRecordHandler finishes the chain.
            Singleton<UIManager>.Instance.Open(UIName.Loading);
            ModuleBase<GachaModule>.Instance.CommandGetGachaRecords(currentInfo.DataRef.n_GROUPID, GetGachaRecordHandler);
        } else {
            gachaRecordList.DataProvider = null;
            currentSetting = null;
            StartCoroutine(ResetLayout());
            UpdateInfo();
        }
    }
    /// <summary>
    /// Rebuilds the info view's layout over several frames. The actor is hidden until the table has
    /// been repositioned, and the view is shown only at the end.
    /// </summary>
    private IEnumerator ResetLayout(){
        gachaInfoView.IsVisible = false;
        gachaInfoView.gameObject.SetActive(true);
        previewGacha.HideActor();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // Reposition runs after two end-of-frame waits, so it uses sizes from the content
        // UpdateInfo has just set.
        viewTable.Reposition();
        yield return new WaitForEndOfFrame();
        previewGacha.ShowActor();
        UpdatePreviewBtn();
        gachaInfoView.IsVisible = true;
        gachaInfoView.Show(null, null, true);
    }

    bool isGalleryUpdated=false;
    /// <summary>
    /// Both readiness flags are cleared before their requests go out; the view counts as created
    /// only when both replies have come back.
    /// </summary>
    public override void Show(object data=null, Action<UIView> callback=null, bool useTransition=true){
        
        base.Show(data, callback, useTransition);
        isUpdated=false;
        GetGachaInfoReq req=new GetGachaInfoReq();
        // Sends the module's current version with the info request.
        req.version=ModuleBase<GachaModule>.Instance.NowVersion;
        Singleton<GameServerService>.Instance.SendCommand(req,UpdateGachaInfoHandler);

        isGalleryUpdated=false;
        ModuleBase<GalleryModule>.Instance.GetGalleryDataFromServer(GetGalleryDataFromServerHandler);
    }
    void UpdateGachaInfoHandler(ServerServiceEvent evt){
        isUpdated=true;
    }
    void GetGalleryDataFromServerHandler(){
        isGalleryUpdated=true;
    }

    void UpdateButtons(){
        // The type arrows are enabled only while there is a further entry in that direction.
        nextTypeBtn.isEnabled=!gachaTypeSelector.IsEnd;
        prevTypeBtn.isEnabled=!gachaTypeSelector.IsTop;
    }
    public override bool CheckCreated() {
        return base.CheckCreated()&&isUpdated&&isGalleryUpdated;
    }
    protected override void OnShow(object info) {
        // With no available gacha the table is hidden, and no type is loaded.
        gachaTypeSelector.DataProvider = ModuleBase<GachaModule>.Instance.AvaiableGachaList;
        if (gachaTypeSelector.DataProvider != null && gachaTypeSelector.DataProvider.Count > 0) {
            NGUITools.SetActive(viewTable.gameObject, true, false);
            gachaTypeSelector.SelectedIndex = 0;
        } else {
            NGUITools.SetActive(viewTable.gameObject, false, false);
        }
        gachaTypeSelector.Invalidate(true);
        gachaTypeSelector.Refresh(true);
        // The selection handler is added after index 0 is set, then called once directly to load
        // the first type. OnHideLater removes it, so showing the panel again adds it only once.
        gachaTypeSelector.OnSelectionChanged += GachaTypeChangedHandler;
        if (gachaTypeSelector.DataProvider != null && gachaTypeSelector.DataProvider.Count > 0) GachaTypeChangedHandler();
        if (gachaEffect != null) gachaEffect.Hide(true);
        UpdateButtons();
    }

    private void UpdateInfo() {
        
		// Without a setting the message and banner are both cleared.
		if (currentSetting != null) {
			if (currentSetting.imageURLs != null && currentSetting.imageURLs.Count > 0) {
				ShowBanner(currentSetting.imageURLs);
			} else {
				HideBanner();
			}
			ShowMessage(currentSetting.message);
		} else {
			ShowMessage(string.Empty);
			HideBanner();
		}

		int playerCoin = 0;

		string priceIconPath = null;
		string oneButtonIconPath = null;
		string multiButtonIconPath = null;

		// The coin type selects the player's balance, the price icon and the button sprites. Only
		// diamond gachas show the fever-point view.
		switch (currentInfo.CoinType) {
		case GachaCoinType.Diamond:
            NGUITools.SetActive(feverPointView, true, false);
			playerCoin = ModuleBase<PlayerDataModule>.Instance.TotalDiamond;
			priceIconPath = ICON_DIAMOND;
			oneButtonIconPath = ONE_BUTTON_DIAMOND;
			multiButtonIconPath = MULTI_BUTTON_DIAMOND;
			break;
        case GachaCoinType.FriendPoint:
            NGUITools.SetActive(feverPointView, false, false);
            playerCoin = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.FriendPoint;
			priceIconPath = ICON_FP;
			oneButtonIconPath = ONE_BUTTON_FP;
			multiButtonIconPath = MULTI_BUTTON_FP;
            break;
        case GachaCoinType.CoordinationPoint:
            NGUITools.SetActive(feverPointView, false, false);
            playerCoin = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationPoint;
			priceIconPath = ICON_CP;
			oneButtonIconPath = ONE_BUTTON_CP;
			multiButtonIconPath = MULTI_BUTTON_CP;
            break;
       }

		int continuous=ConstDataUtil.GetIVariable(161);
		buyOneTimesLabel.text="1";
        buyOneLabel.text = currentInfo.DataRef.n_COIN.ToString();
        buyMultiTimesLabel.text=continuous.ToString();
        buyMultiLabel.text = (currentInfo.DataRef.n_CONTINUOUS_COIN).ToString();
		// Non-diamond buttons are enabled only when the balance covers the price. Multi also needs
		// AllowMulti: 80 points against a multi price of 100 disables it.
		if (currentInfo.CoinType != GachaCoinType.Diamond) {
			buyOneBtn.isEnabled = playerCoin >= currentInfo.DataRef.n_COIN;
            buyMultiBtn.isEnabled = currentInfo.AllowMulti?playerCoin >= currentInfo.DataRef.n_CONTINUOUS_COIN:false;
		} else {
			// Diamond buttons stay enabled; the click handlers check the balance and show the
			// not-enough message.
			buyOneBtn.isEnabled = true;
            buyMultiBtn.isEnabled = currentInfo.AllowMulti;
		} 
        // The disabled tint is applied by hand through the ColorController, in addition to
        // isEnabled.
        if(buyOneColorController!=null){
            if(!buyOneBtn.isEnabled){
                buyOneColorController.ChangeColor(buyOneBtn.disabledColor);
            } else {
                buyOneColorController.ResetColor();
            }
        }
        if(buyMultiColorController!=null){
            if(!buyMultiBtn.isEnabled){
                buyMultiColorController.ChangeColor(buyMultiBtn.disabledColor);
            } else {
                buyMultiColorController.ResetColor();
            }
        }

		buyOneBtnIcon.spriteName = priceIconPath;
		buyMultiBtnIcon.spriteName = priceIconPath;
        DNMTools.ScaleWithWidth(buyOneBtnIcon, defaultIconWidth);
        DNMTools.ScaleWithWidth(buyMultiBtnIcon, defaultIconWidth);
		buyOneBtn.normalSprite = oneButtonIconPath;
		buyMultiBtn.normalSprite = multiButtonIconPath;
      
        int fp = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.FeverPoint;
        int cost = ConstDataUtil.GetIVariable("GACHA_PROBABILITY");
        // Remaining draws for the probability text: with GACHA_PROBABILITY 10 and 35 fever points,
        // temp is 3, totalCach is ceil(100/10) = 10, and total is 10 - 3 + 1 = 8.
        int temp = fp / cost;
        int totalCach = Mathf.CeilToInt(100f/cost);
        int total = totalCach - temp + 1;
        probabilityField.enabled = true;
        probabilityField.UpdateText(new object[] { ConstDataUtil.GetVariableText(3, ConstDataUtil.GetIVariable(160)),total });

        // The preview carousel resets to the first card each time a type is loaded; without
        // display cards the whole group is hidden.
        if (currentInfo.DisplayCards!=null && currentInfo.DisplayCards.Count>0) {
            gachaPreviewGroup.SetActive(true);
            previewDataList.DataProvider = currentInfo.DisplayCards;
            previewDataList.SelectedIndex = 0;
            previewDataList.Invalidate(true);
            previewDataList.Refresh(true);
            UpdatePreviewBtn();
            // Called directly so the first card loads even if setting SelectedIndex raised no
            // change.
            PreviewGachaChangedHandler();
           
        } else {
            gachaPreviewGroup.SetActive(false);
        }
        NGUITools.SetActive(bannerView, true, false);
        welcomeImage.Load(AssetHelper.GetTexture(currentInfo.DataRef.s_banner));
    }

    private void UpdatePreviewBtn() {
        if(previewDataList.DataProvider!=null) {
            prevPreivewBtn.gameObject.SetActive(true);
            nextPreviewBtn.gameObject.SetActive(true);
            // Total grid width is the card count times the cell width: 4 cards at 150 gives 600.
            int width= previewDataList.DataProvider.Count * (int)previewDataList.Grid.cellWidth;

            Vector3 prevPos = prevPreivewBtn.transform.localPosition;
            Vector3 nextPos = nextPreviewBtn.transform.localPosition;
            // The arrows sit at the grid's two edges: with that 600 width, prev moves to the grid
            // x minus 300 and next to the grid x plus 300.
            prevPos.x = previewDataList.CachedTransform.localPosition.x - width * 0.5f;
            nextPos.x = previewDataList.CachedTransform.localPosition.x + width * 0.5f;
            prevPreivewBtn.transform.localPosition = prevPos;
            nextPreviewBtn.transform.localPosition = nextPos;

        } else {
            prevPreivewBtn.gameObject.SetActive(false);
            nextPreviewBtn.gameObject.SetActive(false);
        }
    }

    private void HideBanner() {
		banner.Hide(true);
    }
	private void ShowBanner(List<string> imageURLs = null) {
		if(imageURLs!=null && imageURLs.Count > MAX_BANNER_IMAGE_NUM) {
			// Cuts the list in place to its first five URLs: with 8 URLs, 3 are removed from index
			// 5. This changes currentSetting.imageURLs itself.
			imageURLs.RemoveRange(MAX_BANNER_IMAGE_NUM, imageURLs.Count - MAX_BANNER_IMAGE_NUM);
		}
		banner.Show(imageURLs);
    }

    private void ShowMessage(string text) {
        if (string.IsNullOrEmpty(text)) {
            NGUITools.SetActive(messageField.gameObject, false, false);
            NGUITools.SetActive(MessageGroup, false, false);
        } else {
            NGUITools.SetActive(messageField.gameObject, true, false);
            NGUITools.SetActive(MessageGroup, true, false);
            messageField.text = text;
        }
	}
    /// <summary>
    /// Removes the selection handler added in OnShow and clears the selector and preview, so the
    /// next OnShow starts from an empty state.
    /// </summary>
    protected override void OnHideLater() {
        gachaTypeSelector.OnSelectionChanged -= GachaTypeChangedHandler;
        gachaTypeSelector.DataProvider = null;
        gachaTypeSelector.SelectedIndex = -1;

		previewGacha.Data = null;
		previewGacha.Invalidate(true);
    }
    protected override void OnHide() {
		banner.Clean();
	}

    private void BuyOneBtnClickHandler() {
        // A full capacity check stops the purchase before any dialog.
        if (DNMTools.CheckCapacityFull(true)) return;
        // Only diamond balance is checked here; for point gachas, UpdateInfo has already disabled
        // the button when the balance is short.
        if (currentInfo.CoinType == GachaCoinType.Diamond && ModuleBase<PlayerDataModule>.Instance.TotalDiamond < currentInfo.DataRef.n_COIN) {
            DNMTools.ShowDiamondNotEnoughMessage();
            return;
        }
        string title=string.Empty;
        string message = string.Empty;
        string desc=string.Empty;
        CoinType coinType=CoinType.Diamond;
        switch(currentInfo.CoinType) {
            case GachaCoinType.Diamond:
            coinType=CoinType.Diamond;
            message=ConstDataUtil.GetUIText(681,new object[]{currentInfo.DataRef.n_COIN,1});
            break;
            case GachaCoinType.FriendPoint:
            coinType=CoinType.FriendPoint;
            message = ConstDataUtil.GetUIText(682, new object[] { currentInfo.DataRef.n_COIN, 1 });
            break;
            case GachaCoinType.CoordinationPoint:
            coinType=CoinType.CoordinationPoint;
            message = ConstDataUtil.GetUIText(683, new object[] { currentInfo.DataRef.n_COIN, 1 });
            break;
        }
        // The confirmation dialog gets the single-pull price and the coin type;
        // GachaOneMessageHandler gets whether the player confirmed.
        DNMTools.ShowStoreMessage(title, message, desc, coinType, currentInfo.DataRef.n_COIN, GachaOneMessageHandler);
    }

	private void BuyMultiBtnHandler() {
        if (DNMTools.CheckCapacityFull(true)) return;
		if (currentInfo.CoinType == GachaCoinType.Diamond && ModuleBase<PlayerDataModule>.Instance.TotalDiamond < currentInfo.DataRef.n_CONTINUOUS_COIN) {
			DNMTools.ShowDiamondNotEnoughMessage();
			return;
		}
		string title=string.Empty;
		string message = string.Empty;
		string desc=string.Empty;
		CoinType coinType=CoinType.Diamond;
		switch(currentInfo.CoinType) {
			case GachaCoinType.Diamond:
			coinType=CoinType.Diamond;
			// The message shows the multi price and the count from GACHA_CONTINUOUS.
			message=ConstDataUtil.GetUIText(681,new object[]{currentInfo.DataRef.n_CONTINUOUS_COIN,ConstDataUtil.GetIVariable("GACHA_CONTINUOUS")});
			break;
			case GachaCoinType.FriendPoint:
			coinType=CoinType.FriendPoint;
            message = ConstDataUtil.GetUIText(682, new object[] { currentInfo.DataRef.n_CONTINUOUS_COIN, ConstDataUtil.GetIVariable("GACHA_CONTINUOUS") });
			break;
			case GachaCoinType.CoordinationPoint:
			coinType=CoinType.CoordinationPoint;
            message = ConstDataUtil.GetUIText(683, new object[] { currentInfo.DataRef.n_CONTINUOUS_COIN, ConstDataUtil.GetIVariable("GACHA_CONTINUOUS") });
			break;
		}
		DNMTools.ShowStoreMessage(title, message, desc, coinType, currentInfo.DataRef.n_CONTINUOUS_COIN, GachaMultiMessageHandler);
	}

    private void GachaOneMessageHandler(bool isSubmit) {
        if (isSubmit) {
            // The gallery fragment state is backed up before the request, ahead of the reply that
            // the effect plays.
            gachaEffect.BackupGalleryFragment();
            Singleton<GameServerService>.Instance.SendCommand(new GachaReq() { activityID = currentInfo.ActivityID },ServerResponseHandler);
        }
	}

    private void GachaMultiMessageHandler(bool isSubmit) {
        if (isSubmit) {
            gachaEffect.BackupGalleryFragment();
            // Same request as a single pull with useMulit set, so the server decides the pull
            // count.
            Singleton<GameServerService>.Instance.SendCommand(new GachaReq() { activityID = currentInfo.ActivityID, useMulit = true }, ServerResponseHandler);
        }
	}

    private void ServerResponseHandler(ServerServiceEvent evt) {
		if (evt.data != null) {
			// A non-null reply is cast straight to GachaRes.
			GachaRes res = (GachaRes)evt.data;
            // Only a result value of 2100 goes on to the effect or the result popup; any other
            // value leaves the screen unchanged.
            if ((int)res.iResultValue == 2100) {
                if (gachaEffect != null) {
                    gachaInfoView.Hide(true);
                    // The info view is hidden while the effect plays. OnGachaEffectFinished shows
                    // the result and reloads the type.
                    gachaEffect.Show(res, OnGachaEffectFinished);
                } else {
                    ShowGachaResultMessage(res);
                }
            }
      }
    }

    private void GetGachaRecordHandler(GachaActivityRecord record) {
        // With no records, the title and list are hidden. The layout reset and UpdateInfo run
        // either way, and the loading overlay is closed last.
        if (record.records != null && record.records.Count > 0) {
            gachaRecordTitle.SetActive(true);
            gachaRecordList.CachedGameObject.SetActive(true);
            gachaRecordList.DataProvider = record.records;
            gachaRecordList.Invalidate(true);
        } else {
            gachaRecordTitle.SetActive(false);
            gachaRecordList.CachedGameObject.SetActive(false);
        }
        
        StartCoroutine(ResetLayout());
        UpdateInfo();
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);
    }

    private void OnGachaEffectFinished(UIView view) {
        // The result is read back from the effect controller, since the reply is not stored here.
        ShowGachaResultMessage(gachaEffect.CurrentGachaRes);
        // Reloads the current type, so the setting, records, balances and button states are
        // refreshed after the purchase.
        LoadGachaData();
    }

    private void ShowGachaResultMessage(GachaRes res) {
        
        if (res.gachaResultList == null) 
            return;
        GachaType type=CheckGachaResultType(res);
        // One result opens the one-item popup and more than one opens the list popup. Card results
        // use the card variants, and other types use the plain ones.
        if (res.gachaResultList.Count == 1) {
            if (gachaResultListOneItem == null) return;
            if(type==GachaType.Card) Singleton<UIManager>.Instance.Popup(gachaCardResultListOneItem, res);
            else Singleton<UIManager>.Instance.Popup(gachaResultListOneItem,res);
        } else {
            if (gachaResultList == null) return;
            if(type==GachaType.Card) Singleton<UIManager>.Instance.Popup(gachaCardResultList, res);
            else Singleton<UIManager>.Instance.Popup(gachaResultList, res);
        }
    }

    private void PreviewLoadEndHandler(){
        // Removed first, so each button navigation gets exactly one voice and animation update.
        previewGacha.LoadCompleteEvent-=PreviewLoadEndHandler;
        // The preview's Data holds the card ID its setter converted, so it unboxes to int here.
        int id=(int)previewGacha.Data;
        Singleton<GachaActorRender>.Instance.loader.CurrentAnimate=ConstDataUtil.GetActorSPAnimate(id);
        CARD_DATA data=ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA,id);
        if(data!=null){
            // Random.Range with ints excludes the upper bound, so 0 and 1 each pick one of the
            // card's two voice lines.
            if(UnityEngine.Random.Range(0, 2) == 0) DNMTools.PlayVoice(data.s_VOICE_1);
            else DNMTools.PlayVoice(data.s_VOICE_2);
        }
        
    }

    private GachaType CheckGachaResultType(GachaRes res) {
        foreach (GachaResult result in res.gachaResultList) {
            // Bonus entries are skipped; the first non-bonus entry gives the type. With no such
            // entry, the type is Card.
            if (result.bonusType != GachaBonusType.None) continue;
            return result.type;
        }
        return GachaType.Card;
    }

}

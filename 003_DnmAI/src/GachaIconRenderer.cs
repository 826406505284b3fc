/*
 * Shows one entry of the gacha type list: it loads the entry's icon and name, and tints the row
 * with disableColor when it is not selected. For friend-point and coordination-point entries it
 * also shows a badge with how many single pulls the player's coin can pay for. The Data setter
 * moves the player-data subscription from the old entry to the new one, so the badge is recounted
 * on each player-data change. OnDestroy removes that subscription.
 */
using UnityEngine;
using System;
using DivinaMProtocol;

public class GachaIconRenderer:AbstractItemRenderer {
	public UITextureLoader loader;
    public NotifyMark notifyMark;
    public UIButton button;
    public UILabel nameField;
    public ColorController colorController;
    public Color disableColor;
	
    
    private GachaActivityItem info;
    
    protected override void Awake() {
        base.Awake();
        EventDelegate.Add(button.onClick, ClickHandler);
    }
    public override object Data {
        set {
            // Unsubscribe from the previous entry before replacing it, so one renderer never holds
            // the handler twice.
            if(info!=null)PlayerDataModule.Instance.OnPlayerDataChanged-=UpdateInfoCount;
            info = value as GachaActivityItem;
            base.Data = info;
            if(info!=null)PlayerDataModule.Instance.OnPlayerDataChanged+=UpdateInfoCount;
        }
    }


    protected override void Redraw() {
    	// The badge is hidden first, so diamond entries and empty rows never keep a count from an
    	// earlier entry.
    	HideCount();
    	if(info!=null) {
    		if(loader.IsRunning)loader.UnloadAndStop();
    		loader.Load(AssetHelper.GetIconPath(info.DataRef.s_ICON));
            nameField.text = ConstDataUtil.GetGachaName(info.DataRef.n_ID);

            UpdateInfoCount();
    	} else {
    		loader.UnloadAndStop();
    	}
        if(!selected) {
            colorController.ChangeColor(disableColor);
        } else {
            colorController.ResetColor();
        }
    }
    private void UpdateInfoCount() {
        if (info.CoinType == GachaCoinType.FriendPoint || info.CoinType==GachaCoinType.CoordinationPoint) {
            int counter = 0;
            int money=ModuleBase<GachaModule>.Instance.GetPlayerCoin(info.CoinType);
            try {
                // Integer division gives the number of affordable single pulls: 250 coins at a
                // price of 100 gives 2. A price of zero throws; the handler logs the gacha id and
                // leaves the count at 0, which hides the badge.
                counter = money / info.DataRef.n_COIN;
            } catch (DivideByZeroException) {
                Debug.LogWarning(string.Format("轉蛋價格為零, id={0}",info.DataRef.n_ID));
            }
            if (counter > 0) ShowCount(counter); else HideCount();
        }
    }
    private void ClickHandler(){
        listView.SelectedIndex=DataIndex;
        listView.DispatchItemClick(data);
    }

    private void HideCount() {
        notifyMark.Stop();
        NGUITools.SetActive(notifyMark.gameObject, false);
    }
    private void ShowCount(int count) {
        NGUITools.SetActive(notifyMark.gameObject, true);
        notifyMark.Show(count);
    }
    protected override void OnDestroy() {
        base.OnDestroy();
        PlayerDataModule.Instance.OnPlayerDataChanged-=UpdateInfoCount;
    }

}

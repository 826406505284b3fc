/*
 * Turns reward changes carried on server responses into tip entries and shows them in the
 * GetItemTip popup. Initialize registers GetItemHandler for claim, mail, harvest, quest and
 * tutorial harvest requests, and a separate handler for receipt consumption. Both handlers drop
 * responses unless the loaded scene is 4Main. Tips come from comparing notified values with the
 * current ones in PlayerDataModule and ItemModule, so a gain shows only while those values have
 * not yet been updated. Store-diamond increases are reported to Adjust as revenue and never become
 * a tip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galnevia.Common;

using DivinaMProtocol;
using DivinaMProtocol.Common;
using System.Linq;
using DivinaMProtocol.Friend;
using DivinaMProtocol.Battle;
using DivinaMProtocol.Achievement;
using DivinaMProtocol.Mail;
using DivinaMProtocol.Card;
using DivinaMProtocol.Territory;
using DivinaMProtocol.ActivityQuest;
using DivinaMProtocol.Consume;

/// <summary>
/// 取得道具 TIP
/// </summary>
public class GetItemModule : ModuleBase<GetItemModule> {
    
    /// <summary>
    /// Pending tips. AddData swaps in a fresh list before opening the popup, so later additions go
    /// to a new list rather than the one handed to the UI.
    /// </summary>
    private List<GetItemTipData> dataList = new List<GetItemTipData>();

    public override void Initialize() {
        Singleton<GameServerService>.Instance.AddResponseHandler(typeof(AchievementClaimReq), GetItemHandler);
        Singleton<GameServerService>.Instance.AddResponseHandler(typeof(RetrieveMailReq), GetItemHandler);
        Singleton<GameServerService>.Instance.AddResponseHandler(typeof(HarvestFountainReq), GetItemHandler);
        Singleton<GameServerService>.Instance.AddResponseHandler(typeof(HarvestGoldMineReq), GetItemHandler);
        Singleton<GameServerService>.Instance.AddResponseHandler(typeof(AchievementClaimActivityReq), GetItemHandler);
        Singleton<GameServerService>.Instance.AddResponseHandler(typeof(ActivityQuestRewardReq), GetItemHandler);
        Singleton<GameServerService>.Instance.AddResponseHandler(typeof(ConsumeFromReceiptReq), GetConsumeFromReceiptHandler);
        Singleton<GameServerService>.Instance.AddResponseHandler(typeof(TutorialHarvestGoldMineReq), GetItemHandler);
        Singleton<GameServerService>.Instance.AddResponseHandler(typeof(TutorialHarvestFountainReq), GetItemHandler);
    }

    public override void Startup() {

    }

	/// <summary>
	/// Each call that leaves at least one entry opens a popup at once. Nothing is held back for
	/// later calls, because the list is emptied before each popup.
	/// </summary>
	public void AddData(List<GetItemTipData> list) {
		dataList.AddRange(list);
		if (dataList.Count > 0) {
            var datas = dataList;
            dataList = new List<GetItemTipData>();
			Singleton<UIManager>.Instance.Popup(UIName.GetItemTip, datas);
		}
	}

    private void GetItemHandler(object data) {
		// Responses arriving while another scene is loaded are dropped, not queued for later.
		if (Application.loadedLevelName != "4Main") {
			return;
		}
        var res = data as GameServerRes;
        if (res == null) return;
        // A local list shadows the field, so tips from this one response are gathered here and
        // handed over in a single AddData call.
        List<GetItemTipData> dataList = new List<GetItemTipData>();
        if (res.PlayerNotifyInfo != null) {
            dataList.AddRange(AddPlayerInfoReward(res.PlayerNotifyInfo));
        }
        if (res.PlayerPVPNotifyInfo != null) {
            var pvpTip = AddPlayerPVPInfoReward(res.PlayerPVPNotifyInfo);
            if (pvpTip != null) dataList.Add(pvpTip);
        }
        if (res.ItemNotifyInfo != null) {
            dataList.AddRange(AddItemReward(res.ItemNotifyInfo));
        }
        if (res.CardNotifyInfo != null) {
            dataList.AddRange(AddCardReward(res.CardNotifyInfo));
        }
        if (res.GalleryNotifyInfo != null) {
            dataList.AddRange(AddGalleryFragmentReward(res.GalleryNotifyInfo));
        }
        if (dataList.Count <= 0) return;
        AddData(dataList);
    }
    /// <summary>
    /// Produces no tip. It looks for a store-diamond entry whose value exceeds the current
    /// StoreDiamond, sends the old and new totals to Adjust, and stops at the first such entry.
    /// </summary>
    private void GetConsumeFromReceiptHandler(object data){
		if (Application.loadedLevelName != "4Main") {
			return;
		}
        var res = data as GameServerRes;
        if (res == null) return;

        //從這裡送出Analytics資訊
        if (res.PlayerNotifyInfo != null) {//扣完錢會進來
            foreach (KeyValuePair<string, string> item in res.PlayerNotifyInfo.dicNotifyInfo) {
                // Enum.Parse throws if a key does not name a NotifyType member.
                NotifyPlayInfo.NotifyType notifyType = (NotifyPlayInfo.NotifyType)Enum.Parse(typeof(NotifyPlayInfo.NotifyType), item.Key);
                switch (notifyType) {
                    case NotifyPlayInfo.NotifyType.DiamondIOS:
                    case NotifyPlayInfo.NotifyType.DiamondAndroid:
                        int nOldDiamond = ModuleBase<PlayerDataModule>.Instance.StoreDiamond;
                        int nNewdiamond = int.Parse(item.Value);
                        Debug.Log("檢查GetConsumeFromReceiptHandler, notifyType:" + notifyType + " nOldDiamond:" + nOldDiamond + " nNewdiamond:" + nNewdiamond);
                        if (nNewdiamond > nOldDiamond) {
                            com.adjust.sdk.Adjust.revenueDiamond(nOldDiamond, nNewdiamond);
                            return;
                        }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Makes one tip per stat that rose, with the gain as its amount. For example, ActionPoint 30
    /// against a current 25 gives an Action_Point tip of 5. Equal or lower values give nothing, so
    /// spending shows no tip.
    /// </summary>
    private List<GetItemTipData> AddPlayerInfoReward(NotifyPlayInfo playerInfo) {
        if (playerInfo == null) return null;
        var dataList = new List<GetItemTipData>();
        foreach (var pair in playerInfo.dicNotifyInfo) {
            NotifyPlayInfo.NotifyType notifyType = (NotifyPlayInfo.NotifyType)Enum.Parse(typeof(NotifyPlayInfo.NotifyType), pair.Key);
            switch (notifyType) {
                case NotifyPlayInfo.NotifyType.ActionPoint:// 體力
                    int oldLife = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint;
                    int newLife = int.Parse(pair.Value);
                    if (newLife > oldLife) {
                        GetItemTipData data = new GetItemTipData();
                        data.iconType = REWARD_ICON_TYPE.Action_Point;
                        data.itemNumber = newLife - oldLife;
                        dataList.Add(data);
                    }
                break;

                case NotifyPlayInfo.NotifyType.EXP:// 經驗
                    int oldExp = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp;
                    int newExp = int.Parse(pair.Value);
                    if (newExp > oldExp) {
                        GetItemTipData data = new GetItemTipData();
                        data.iconType = REWARD_ICON_TYPE.Exp;
                        data.itemNumber = newExp - oldExp;
                        dataList.Add(data);
                    }
                break;

                case NotifyPlayInfo.NotifyType.FriendPoint:// 友情
                    int oldFriendship = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.FriendPoint;
                    int newFriendship = int.Parse(pair.Value);
                    if (newFriendship > oldFriendship) {
                        GetItemTipData data = new GetItemTipData();
                        data.iconType = REWARD_ICON_TYPE.Friend_Point;
                        data.itemNumber = newFriendship - oldFriendship;
                        dataList.Add(data);
                    }
                break;

                case NotifyPlayInfo.NotifyType.FreeDiamond:// 寶石
                    // Free diamonds are compared against TotalDiamond, not against a count of free
                    // diamonds alone.
                    int oldTotalDiamond = ModuleBase<PlayerDataModule>.Instance.TotalDiamond;
                    int newTotalDiamond = int.Parse(pair.Value);
                    if (newTotalDiamond > oldTotalDiamond) {
                        GetItemTipData data = new GetItemTipData();
                        data.iconType = REWARD_ICON_TYPE.Diamond;
                        data.itemNumber = newTotalDiamond - oldTotalDiamond;
                        dataList.Add(data);
                    }
                break;

                // Store diamonds only feed revenue tracking here and add no tip.
                case NotifyPlayInfo.NotifyType.DiamondIOS:
                case NotifyPlayInfo.NotifyType.DiamondAndroid:{
                    int oldStoreDiamond = ModuleBase<PlayerDataModule>.Instance.StoreDiamond;
                    int newStoreDiamond = int.Parse(pair.Value);
                    if (newStoreDiamond > oldStoreDiamond) {
                        com.adjust.sdk.Adjust.revenueDiamond(oldStoreDiamond, newStoreDiamond);
					}
                }
                break;

                case NotifyPlayInfo.NotifyType.Gold:// 金錢
                    int oldGold = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold;
                    int newGold = int.Parse(pair.Value);
                    if (newGold > oldGold) {
                        GetItemTipData data = new GetItemTipData();
                        data.iconType = REWARD_ICON_TYPE.Gold;
                        data.itemNumber = newGold - oldGold;
                        dataList.Add(data);
                    }
                break;
            }
        }

        return dataList;
    }

    /// <summary>
    /// The score value itself is not read; any Score entry yields a PVP_Point tip with the default
    /// amount.
    /// </summary>
    private GetItemTipData AddPlayerPVPInfoReward(NotifyPlayPVPInfo playerPVPInfo) {
        if (playerPVPInfo == null) return null;
        string key = NotifyPlayPVPInfo.NotifyType.Score.ToString();
        if (playerPVPInfo.dicNotifyInfo.ContainsKey(key)) {
            GetItemTipData data = new GetItemTipData();
            data.iconType = REWARD_ICON_TYPE.PVP_Point;
            return data;
        }
        return null;
    }

    /// <summary>
    /// Each key is an item unique id; keys that are not numbers are logged and skipped.
    /// </summary>
    private List<GetItemTipData> AddItemReward(MutipleNotifyInfo<NotifyItemInfo, long> itemNotifyInfo) {
        if (itemNotifyInfo == null || itemNotifyInfo.dicMultipleNotifyInfo == null) return null;
        var dataList = new List<GetItemTipData>();


        foreach (var pair in itemNotifyInfo.dicMultipleNotifyInfo) {
            long uniqID;
            if (!long.TryParse(pair.Key, out uniqID)) {
                Debug.LogWarning("Sync item data fail, can't convert uniqueID to Int64");
                continue;
            }
            var itemData = new GetItemTipData();
            itemData.iconType = REWARD_ICON_TYPE.Item;

            bool isNewItem = false;
            
            // Add sets isNewItem and the item id, and a later Stack entry then copies its value as
            // the amount. A Stack entry seen first instead becomes the gain over the backpack's
            // StackNum, so 8 notified against 5 owned gives 3. The result therefore depends on the
            // order of entries in the dictionary.
            foreach (var item in pair.Value.dicNotifyInfo) {
                NotifyItemInfo.NotifyType notifyType = (NotifyItemInfo.NotifyType)Enum.Parse(typeof(NotifyItemInfo.NotifyType), item.Key);
                switch (notifyType) {
                    case NotifyItemInfo.NotifyType.Stack:
                        if (isNewItem) {
                            itemData.itemNumber = Convert.ToInt32(item.Value);
                            continue;
                        }
                        var backpackItem = ModuleBase<ItemModule>.Instance.FindItemByUID(uniqID);
                        if (backpackItem != null) {
                            // A Stack that does not exceed the owned count, or that names an item
                            // not in the backpack, leaves the entry out.
                            if (Convert.ToInt16(item.Value) > backpackItem.StackNum) {
                                isNewItem = true;
                                itemData.itemID = backpackItem.ItemID;
                                itemData.itemNumber = Convert.ToInt16(item.Value) - backpackItem.StackNum;
                            }
                        }
                    break;

                    case NotifyItemInfo.NotifyType.Add:
                        isNewItem = true;
                        itemData.itemID = (int)item.Value;
                    break;
                }
            }
            if (isNewItem) {
                dataList.Add(itemData);
            }
        }

        return dataList;
    }

    /// <summary>
    /// Builds a card tip only for entries carrying an Add value, which is taken as the card id. The
    /// amount is always 1, and other card changes produce nothing.
    /// </summary>
    private List<GetItemTipData> AddCardReward(MutipleNotifyInfo<NotifyCardInfo, long> cardNotifyInfo) {
        if (cardNotifyInfo == null || cardNotifyInfo.dicMultipleNotifyInfo == null) return null;
        var dataList = new List<GetItemTipData>();

        foreach (var pair in cardNotifyInfo.dicMultipleNotifyInfo) {
            long uniqID;
            if (!long.TryParse(pair.Key, out uniqID)) {
                Debug.LogWarning("Sync card data fail, can't convert uniqueID to Int64");
                continue;
            }
            string key = NotifyCardInfo.NotifyType.Add.ToString();
            if (pair.Value.dicNotifyInfo.ContainsKey(key)) {
                GetItemTipData data = new GetItemTipData();
                data.iconType = REWARD_ICON_TYPE.Card;
                data.itemNumber = 1;
                long cardID;
                pair.Value.dicNotifyInfo.TryGetValue(key, out cardID);
                data.itemID =Convert.ToInt32(cardID);
                dataList.Add(data);
            }
        }

        return dataList;
    }

    /// <summary>
    /// The key is the gallery id, and the Stack value becomes the amount as it stands, not as a
    /// difference from the current count. Galleries without a positive Stack value are dropped.
    /// int.Parse throws on a non-numeric key, unlike the TryParse used for items and cards.
    /// </summary>
    private List<GetItemTipData> AddGalleryFragmentReward(MutipleNotifyInfo<NotifyGalleryInfo, int> galleryNotifyInfo) {
        if (galleryNotifyInfo == null || galleryNotifyInfo.dicMultipleNotifyInfo == null) return null;
        var dataList = new List<GetItemTipData>();

        foreach (var pair in galleryNotifyInfo.dicMultipleNotifyInfo) {
            GetItemTipData data = new GetItemTipData();
            data.iconType = REWARD_ICON_TYPE.GalleryFragment;
            data.itemID = int.Parse(pair.Key);
            string key = NotifyGalleryInfo.NotifyType.Stack.ToString();
            if (pair.Value.dicNotifyInfo.ContainsKey(key)) {
                int fragment;
                pair.Value.dicNotifyInfo.TryGetValue(key, out fragment);
                data.itemNumber = Convert.ToInt32(fragment);
            }
            if (data.itemNumber > 0) {
                dataList.Add(data);
            }
        }
        return dataList;
    }
}

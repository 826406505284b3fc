/*
 * Keeps the client-side copy of the player's card collection and turns card actions into server
 * requests. The list is built whole from a card-bag response (CardListHandler or
 * UpdateCardBagFromIntegrateReq), restoring lock flags saved in PlayerDataModule local data.
 * UpdateSyncData then patches it as add, delete, experience, rarity, skill, enhancement and
 * equipment notifications arrive, and ignores them until that first build. Command methods
 * validate locally, send a request and report through callbacks or events without editing cards
 * themselves. Per-card-ID "new" status, new unique IDs and per-panel sort choices live in the same
 * local data, with Startup binding the status dictionary and flushing card IDs collected while
 * building the list.
 */
using System;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Card;
using DivinaMProtocol.Common;
using DivinaMProtocol.Gacha;
using DivinaMProtocol.Item;
using Galnevia.Common;
using UnityEngine;

/// <summary>
/// Instance state below is shared by the response handlers and the query methods. Lookups walk
/// cardList linearly, and several of them assume it has already been loaded.
/// </summary>
public class CardModule : ModuleBase<CardModule>
{
    //=================================================================================================================
    #region 常量

    public const int MAX_SELL_NUM = 10;   //一次最多賣10張卡

    public const int LEVEL_PER_GRADE = 5;    //幾等級進1階

    #endregion
    //=================================================================================================================
    #region 事件

    /// <summary>
    /// 卡指令，同步資料時觸發
    /// </summary>
    public event Action OnSyncDataUpdated;

    /// <summary>
    /// 卡牌列表更新時觸發
    /// </summary>
    public event Action<List<CardItem>> OnCardListUpdated;

    /// <summary>
    /// 卡牌融合完成時觸發
    /// </summary>
    public event Action<bool, float> OnCardFusionComplete;

    /// <summary>
    /// 卡牌進化完成時觸發
    /// </summary>
    public event Action<bool> OnCardEvolveComplete;

    /// <summary>
    /// 卡牌強化完成時觸發
    /// </summary>
    public event Action<byte> OnCardEnhanceComplete;

    #endregion
    //=================================================================================================================
    #region 成員

    // 所有卡牌
    List<CardItem> cardList;

    // 卡牌是否改變
    bool isCardLockChanged = false;

    // 牌庫卡
    Dictionary<string, short> dicCarGetStatus;
    /// <summary>
    /// Card IDs gathered by CreateCardList, created on first use. Startup marks each positive ID as
    /// GET in dicCarGetStatus and then clears the list. Rebuilding the bag appends every card ID
    /// again, so the list may hold duplicates, which only repeat the same write.
    /// </summary>
    List<int> cardIdTempList;
    #endregion
    //=================================================================================================================
    #region 公有方法

    public bool IsInitialized { get { return cardList != null; } }

    /// <summary>
    /// Binds dicCarGetStatus to the dictionary stored in LocalData.CardGetStatus, creating and
    /// storing an ordinal-keyed one when absent, so GetNewCard and UpdataCardGetStatus edit the
    /// persisted object directly. Card IDs collected before this call are then flushed: for a temp
    /// list [101, 0, 101], key "101" becomes GET, overwriting a REC value, and 0 is skipped. IDs
    /// collected after Startup stay in cardIdTempList until Startup runs again.
    /// </summary>
    public override void Startup()
    {
        dicCarGetStatus = PlayerDataModule.Instance.LocalData.CardGetStatus;
        if (dicCarGetStatus == null)
        {
            dicCarGetStatus = PlayerDataModule.Instance.LocalData.CardGetStatus = new Dictionary<string, short>(StringComparer.Ordinal);
        }

        if (dicCarGetStatus != null && cardIdTempList != null && cardIdTempList.Count > 0)
        {
            foreach (int id in cardIdTempList)
            {
                if (id <= 0)
                {
                    continue;
                }
                if (dicCarGetStatus.ContainsKey(id.ToString()))
                {
                    dicCarGetStatus[id.ToString()] = (short)CardGetStatusType.GET;
                }
                else
                {
                    dicCarGetStatus.Add(id.ToString(), (short)CardGetStatusType.GET);
                }
            }
            cardIdTempList.Clear();
        }
    }

    /// <summary>
    /// The handler receives the untyped response object and casts it to CardListRes, so this
    /// registration must stay paired with that response type.
    /// </summary>
    public override void Initialize()
    {
        RegisterCommandHandler<CardListReq>(CardListHandler);
    }

    /// <summary>
    /// On success the list is replaced wholesale, so lock flags not yet written by
    /// CommandSaveCardStatus are lost with the old CardItem objects. On failure cardList keeps its
    /// previous value, so a failed first load leaves the module uninitialized and sync
    /// notifications keep being dropped.
    /// </summary>
    void CardListHandler(object data)
    {
        CardListRes response = (CardListRes)data;
        if (response.iResultValue == Response_Result.success_Card)
        {
            cardList = CreateCardList(response.CardBag);
        }
        else
        {
            PopupError(response.iResultValue);
        }
    }

    /// <summary>
    /// Same rebuild as a successful CardListRes, but with no result check. A null bag yields an
    /// empty list, which still counts as initialized.
    /// </summary>
    public void UpdateCardBagFromIntegrateReq(CardBag cardBag)
    {
        cardList = CreateCardList(cardBag);
    }

    /// <summary>
    /// Returns a fresh list, never null: a null bag or null Cards gives an empty list. Each
    /// CardInfo becomes a player card, gets its saved lock flag restored by unique-ID string, and
    /// has its card ID queued in cardIdTempList for Startup.
    /// </summary>
    List<CardItem> CreateCardList(CardBag cardBag)
    {
        var origLockData = PlayerDataModule.Instance.LocalData.CardLockStatus;
        var newLockData = new List<CardItem>();

        if (cardBag != null && cardBag.Cards != null)
            foreach (CardInfo ci in cardBag.Cards)
            {
                var card = CardItem.CreateCardItem(ci, BaseCard.eCardType.PLAYERCARD);
                var uid = ci.m_iUniqueID.ToString();
                // Saved lock data holds only protected cards (see CommandSaveCardStatus), so cards
                // missing from it keep whatever protection CreateCardItem gave them.
                if (origLockData != null && origLockData.ContainsKey(uid))
                    card.UpdateProtected(origLockData[uid]);
                newLockData.Add(card);
                if (cardIdTempList == null)
                {
                    cardIdTempList = new List<int>();
                }
                cardIdTempList.Add(card.CardID);
            }

        return newLockData;
    }

    /// <summary>
    /// 取得當前卡牌列表
    /// </summary>
    public List<CardItem> CardList
    {
        get { return cardList; }
    }

    /// <summary>
    /// 當前卡牌數
    /// </summary>
    public int CardNum
    {
        get { return cardList != null ? cardList.Count : 0; }
    }

    /// <summary>
    /// 卡牌最大數值
    /// </summary>
    public int MaxCardNum
    {
        // Capacity is the BASIC_ROLEBOX constant plus PlayerInfoData.ExtraCardSpace. For example,
        // a base of 100 with 20 extra gives 120.
        get { return ConstDataUtil.GetIVariable("BASIC_ROLEBOX") + PlayerDataModule.Instance.PlayerInfoData.ExtraCardSpace; }
    }

    /// <summary>
    /// 判斷卡牌是否已滿
    /// </summary>
    public bool IsFull
    {
        // With no list loaded CardNum is 0, so the box reads as full only if MaxCardNum is 0 or
        // less.
        get { return CardNum >= MaxCardNum; }
    }

    /// <summary>
    /// Does nothing unless CommandLockCard has changed a flag. The saved dictionary is rebuilt from
    /// scratch with only protected cards, each stored as true, and replaces the old one. Unlocking
    /// a card therefore removes its entry rather than storing false.
    /// </summary>
    public void CommandSaveCardStatus()
    {
        if (!isCardLockChanged)
            return;

        var lockData = new Dictionary<string, bool>(StringComparer.Ordinal);
        foreach (CardItem ci in cardList)
            if (ci.CardProtected)
                lockData.Add(ci.UniqueID.ToString(), ci.CardProtected);
        PlayerDataModule.Instance.LocalData.CardLockStatus = lockData;
    }

    /// <summary>
    /// 取得已擁有的卡數量，可指定排除狀態
    /// </summary>
    public int GetCardOwnNum(int cardID, params CardState[] excludeStates)
    {
        // The ID is passed through ConstDataUtil.FullToHalf before matching, as in both
        // FindCardByCardID overloads.
        cardID = ConstDataUtil.FullToHalf(cardID);

        int num = 0;
        // Assumes cardList is loaded; there is no null check here.
        foreach (var item in cardList)
        {
            if (item.CardID == cardID)
            {
                // A null array, or an empty one from calling with no states, counts every copy.
                // For example, GetCardOwnNum(101, CardState.MAIN_PARTY) counts the copies of 101
                // whose State is anything but MAIN_PARTY.
                if (excludeStates == null || Array.IndexOf(excludeStates, item.State) == -1)
                {
                    ++num;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// 卡牌鎖定或解鎖
    /// </summary>
    public void CommandLockCard(long cardUID, bool isLock)
    {
        // The change is local only. The dirty flag is raised just when the value actually flips,
        // and CommandSaveCardStatus must run later to persist it. Unknown or non-positive UIDs do
        // nothing.
        var item = FindCardByUID(cardUID);
        if (item != null && item.CardProtected != isLock)
        {
            item.UpdateProtected(isLock);
            isCardLockChanged = true;
        }
    }

    /// <summary>
    /// 裝備
    /// </summary>
    public void CommandEquip(CardItem cardItem, BackpackItem item, Action<Response_Result> equipResponse)
    {
        if (cardItem != null && item != null)
        {
            // Local checks run before any request, and the first failing one reports its error
            // code through the callback and returns without contacting the server. Here the item's
            // Type must share at least one bit with the 255 mask.
            if (!Convert.ToBoolean(item.Type & (ItemType)255))
            {
                if (equipResponse != null)
                    equipResponse(Response_Result.err_InvalidEquipmentType);
                return;
            }

            // Example: an item with ConditionLv 30 on a level 25 card yields err_LevelNotEnought,
            // while equal levels pass.
            if (item.ConditionLv > cardItem.Level)
            {
                if (equipResponse != null)
                    equipResponse(Response_Result.err_LevelNotEnought);
                return;
            }

            // Role is tested bitwise against the card's n_ROLE_TYPE, so any shared bit allows
            // equipping.
            if (!Convert.ToBoolean(item.Role & cardItem.Data.n_ROLE_TYPE))
            {
                if (equipResponse != null)
                    equipResponse(Response_Result.err_InvalidRoleType);
                return;
            }

            ItemEquipReq command = new ItemEquipReq();
            command.m_iCardUniqueID = cardItem.UniqueID;
            command.m_iItemUniqueID = item.UniqueID;

            // No card is edited here; CardItem equipment changes when slot notifications reach
            // UpdateSyncData. The callback fires only when the reply is an ItemEquipRes.
            Singleton<GameServerService>.Instance.SendCommand(
                        command,
                        evt =>
                        {
                            ItemEquipRes response = evt.data as ItemEquipRes;
                            if (response != null && equipResponse != null)
                                equipResponse(response.iResultValue);
                        });
        }
        else
        {
            // With a null card or item only a warning is logged, and the callback is never
            // invoked.
            Debug.LogWarning("Equip item fail, couldn't found item");
        }
    }

    /// <summary>
    /// 一鍵裝備: for each gear slot, the best bag item the card may wear (by attack for the
    /// weapon, HP for the ring, defence for the rest) replaces the worn one only when strictly
    /// better. With nothing better the callback gets success at once.
    /// </summary>
    public void AutoMountEquipment(CardItem cardItem, Action<Response_Result> callback)
    {
        // A null card returns silently without calling the callback.
        if (cardItem == null)
            return;
        // Each entry pairs a gear slot with the stat used to rank candidates and the item
        // currently worn there.
        var slots = new[] {
            new { type = ItemType.WEAPON_SLOT, prior = ItemModule.ItemPrior.ATTACKPOINT, worn = cardItem.Weapon },
            new { type = ItemType.HEAD_SLOT, prior = ItemModule.ItemPrior.DEFENCEPOINT, worn = cardItem.Head },
            new { type = ItemType.BODY_SLOT, prior = ItemModule.ItemPrior.DEFENCEPOINT, worn = cardItem.Body },
            new { type = ItemType.HAND_SLOT, prior = ItemModule.ItemPrior.DEFENCEPOINT, worn = cardItem.Hand },
            new { type = ItemType.FEET_SLOT, prior = ItemModule.ItemPrior.DEFENCEPOINT, worn = cardItem.Feet },
            new { type = ItemType.RING_SLOT, prior = ItemModule.ItemPrior.HEALTHPOINT, worn = cardItem.Ring },
        };
        var itemUIDs = new List<long>();
        foreach (var slot in slots)
        {
            // The worn item is wrapped as a one-count BackpackItem and passed as the slot's
            // baseline to GetBackpackItemByPrior.
            BackpackItem worn = BackpackItem.CreateNewItem(slot.worn, 1);
            BackpackItem best = ModuleBase<ItemModule>.Instance.GetBackpackItemByPrior(
                slot.type, slot.prior, 0, cardItem.Level, cardItem.Role, worn);
            // The result is compared by reference with that wrapper. If the wrapper itself comes
            // back, the slot keeps its item and adds nothing to the request.
            if (best != null && best != worn)
                itemUIDs.Add(best.UniqueID);
        }
        // When no slot improves, success is reported at once without a server round trip.
        if (itemUIDs.Count == 0)
        {
            if (callback != null)
                callback(Response_Result.success_AutoEquipItems);
            return;
        }
        // All improved slots go to the server in one request. As with CommandEquip, local cards
        // change only through later sync notifications.
        AutoItemEquipReq command = new AutoItemEquipReq();
        command.m_iCardUniqueID = cardItem.UniqueID;
        command.m_listItemUniqueID = itemUIDs;
        Singleton<GameServerService>.Instance.SendCommand(command, evt =>
        {
            AutoItemEquipRes response = evt.data as AutoItemEquipRes;
            if (response != null && callback != null)
                callback(response.iResultValue);
        });
    }

    /// <summary>
    /// 抽卡
    /// </summary>
    public void CommandGacha(GachaReq gachaInfo, Action<List<CardItem>> callback = null)
    {
        Singleton<GameServerService>.Instance.SendCommand(
                    gachaInfo,
                    evt =>
                    {
                        // Hard cast, so a reply that is not a GachaRes throws here. Only
                        // success_Gacha leads anywhere; any other result never calls the callback.
                        GachaRes response = (GachaRes)evt.data;
                        if (response.iResultValue == Response_Result.success_Gacha)
                        {
                            var gachaCards = new List<CardItem>();
                            if (response.CardNotifyInfo != null)
                            {
                                // Each key of dicMultipleNotifyInfo is a card unique ID as a
                                // string, and unparsable keys are skipped with a warning. Only Add
                                // entries matter here. The card is looked up in cardList rather
                                // than built, so a drawn card appears in the result only if it is
                                // already in the list, as AddCard puts it there.
                                foreach (KeyValuePair<string, NotifyCardInfo> kvpNotifyItem in response.CardNotifyInfo.dicMultipleNotifyInfo)
                                {
                                    Int64 uniqueID;
                                    if (!Int64.TryParse(kvpNotifyItem.Key, out uniqueID))
                                    {
                                        Debug.LogWarning("Sync card data fail, can't convert uniqueID to Int64");
                                        continue;
                                    }
                                    foreach (KeyValuePair<string, Int64> kvpNotifyInfo in kvpNotifyItem.Value.dicNotifyInfo)
                                    {
                                        // The key is an enum member name parsed with Enum.Parse. A
                                        // name that is not a NotifyType member throws
                                        // ArgumentException.
                                        NotifyCardInfo.NotifyType notifyType =
                                            (NotifyCardInfo.NotifyType)(Int16)Enum.Parse(typeof(NotifyCardInfo.NotifyType), kvpNotifyInfo.Key);

                                        switch (notifyType)
                                        {
                                            case NotifyCardInfo.NotifyType.Add:
                                                var item = FindCardByUID(uniqueID);
                                                if (item != null)
                                                {
                                                    gachaCards.Add(item);
                                                }
                                                else
                                                {
                                                    Debug.LogWarning("Gacha fail, cardItem is null");
                                                }
                                                break;
                                        }
                                    }
                                }
                            }

                            // The callback can receive an empty list, for example when
                            // CardNotifyInfo is null.
                            if (callback != null)
                                callback(gachaCards);
                        }
                    });
    }

    /// <summary>
    /// 透過唯一ID尋找卡牌，找不到傳回null
    /// </summary>
    public CardItem FindCardByUID(long uniqueID)
    {
        // Non-positive IDs and an unloaded list both give null. Otherwise the first card with that
        // unique ID in list order is returned.
        if (uniqueID <= 0 || cardList == null)
            return null;
        foreach (CardItem item in cardList)
            if (item.UniqueID == uniqueID)
                return item;
        return null;
    }

    /// <summary>
    /// 透過卡牌編號找卡牌，找不到傳回null
    /// </summary>
    public CardItem FindCardByCardID(int cardID)
    {
        // Returns the first match in list order, so with several copies of one card ID the list
        // order decides which copy comes back. Requires a loaded cardList.
        cardID = ConstDataUtil.FullToHalf(cardID);

        foreach (CardItem item in cardList)
            if (item.CardID == cardID)
                return item;
        return null;
    }

    /// <summary>
    /// 透過卡牌編號及狀態找卡牌，找不到傳回null
    /// </summary>
    public CardItem FindCardByCardID(int cardID, CardState state)
    {
        // Same search as above, but the card's State must also equal state.
        cardID = ConstDataUtil.FullToHalf(cardID);

        foreach (CardItem item in cardList)
            if (item.CardID == cardID && item.State == state)
                return item;
        return null;
    }

    /// <summary>
    /// 指定卡牌編號找卡牌列表
    /// </summary>
    public List<CardItem> GetCardListByCardID(int cardID, CardItem excludeCard = null)
    {
        // Always returns a new list, empty when nothing matches. excludeCard is compared by
        // reference, so it drops only that exact CardItem, and a null excludeCard excludes
        // nothing. Unlike FindCardByCardID, cardID is not passed through FullToHalf here.
        List<CardItem> list = new List<CardItem>();
        foreach (CardItem item in cardList)
            if (item.CardID == cardID && item != excludeCard)
                list.Add(item);
        return list;
    }

    /// <summary>
    /// 找指定職業的卡牌列表
    /// </summary>
    public List<CardItem> GetCardListByRole(int roleType, CardItem excludeCard = null)
    {
        // Matches on Data.n_IDENTITY, with the same exclusion rules as GetCardListByCardID.
        List<CardItem> list = new List<CardItem>();
        foreach (CardItem item in cardList)
            if (item.Data.n_IDENTITY == roleType && item != excludeCard)
                list.Add(item);
        return list;
    }

    /// <summary>
    /// 指定卡牌等級找卡牌列表
    /// </summary>
    public List<CardItem> GetCardListByIntensity(int intensity, CardItem excludeCard = null)
    {
        // Keeps cards whose Data.n_INTENSITY equals intensity exactly.
        List<CardItem> list = new List<CardItem>();
        foreach (CardItem item in cardList)
            if (item.Data.n_INTENSITY == intensity && item != excludeCard)
                list.Add(item);
        return list;
    }

    /// <summary>
    /// 指定魔場找卡牌列表
    /// </summary>
    public List<CardItem> GetCardListByMagicArea(int magicArea, CardItem excludeCard = null)
    {
        // Keeps cards whose MagicField on the CardItem equals magicArea.
        List<CardItem> list = new List<CardItem>();
        foreach (CardItem item in cardList)
            if (item.MagicField == magicArea && item != excludeCard)
                list.Add(item);
        return list;
    }

    /// <summary>
    /// 取得指定所屬的卡牌列表
    /// </summary>
    public List<CardItem> GetCardListByIdentity(int identity, CardItem excludeCard = null)
    {
        // Filters on the same field as GetCardListByRole.
        List<CardItem> list = new List<CardItem>();
        foreach (CardItem item in cardList)
            if (item.Data.n_IDENTITY == identity && item != excludeCard)
                list.Add(item);
        return list;
    }

    /// <summary>
    /// 排序清單
    /// </summary>
    public List<MenuData> ListSortItem()
    {
        List<MenuData> infoList = new List<MenuData>();
        // Builds menu entries for CardSortType values 0 through 8 in numeric order. Any of those
        // values that GetSortText does not handle gets an empty label.
        int count = 9;
        for (int i = 0; i < count; i++)
        {
            CardSortType type = (CardSortType)i;
            MenuData menu = new MenuData(GetSortText(type), type);
            infoList.Add(menu);
        }
        return infoList;
    }

    /// <summary>
    /// Labels come from UI text table entries, and an unlisted sort type returns string.Empty.
    /// </summary>
    string GetSortText(CardSortType sortType)
    {
        switch (sortType)
        {
            case CardSortType.LEVEL:
                return ConstDataUtil.GetUIText(57);
            case CardSortType.TYPE:
                return ConstDataUtil.GetUIText(58);
            case CardSortType.HP:
                return ConstDataUtil.GetUIText(78);
            case CardSortType.ATTACK:
                return ConstDataUtil.GetUIText(59);
            case CardSortType.DEFENCE:
                return ConstDataUtil.GetUIText(60);
            case CardSortType.COST:
                return ConstDataUtil.GetUIText(61);
            case CardSortType.RARE:
                return ConstDataUtil.GetUIText(62);
            case CardSortType.NO:
                return ConstDataUtil.GetUIText(63);
            case CardSortType.ATTRIBUTE:
                return ConstDataUtil.GetUIText(744);
        }
        return string.Empty;
    }

    #endregion
    //=================================================================================================================
    #region 私有方法

    void AddCard(long uniqueID, int cardID)
    {
        // A duplicate unique ID is refused with a warning, so a repeated Add notification cannot
        // create two entries. cardList must be loaded, which UpdateSyncData ensures through its
        // IsInitialized check.
        if (FindCardByUID(uniqueID) != null)
        {
            Debug.LogWarning("Add card fail, card exist");
            return;
        }

        // Only the unique ID and card ID are supplied. Other values come from CreateCardItem or
        // from later sync entries for this UID.
        var card = CardItem.CreateCardItem(new CardInfo { m_iUniqueID = uniqueID, m_iCardID = cardID }, BaseCard.eCardType.PLAYERCARD);
        if (card != null)
        {
            // Listeners get OnCardListUpdated right after insertion, before the new-card
            // bookkeeping. The card ID is then marked REC if never recorded, and the unique ID is
            // queued in newCardUIDList for IsNewGet. A gallery fragment count of 0 is seeded when
            // GetFragmentByCardID reports a negative value.
            cardList.Add(card);
            if (OnCardListUpdated != null)
                OnCardListUpdated(cardList);
            GetNewCard(cardID);
            if (PlayerDataModule.Instance.LocalData.newCardUIDList == null)
            {
                PlayerDataModule.Instance.LocalData.newCardUIDList = new List<long>();
            }
            if (PlayerDataModule.Instance.LocalData.newCardUIDList != null)
            {
                PlayerDataModule.Instance.LocalData.newCardUIDList.Add(card.UniqueID);
            }
            if (ModuleBase<GalleryModule>.Instance.GetFragmentByCardID(card.CardID) < 0)
            {
                ModuleBase<GalleryModule>.Instance.UpdateCardFragment(card.CardID, 0);
            }
        }
        else
        {
            Debug.LogWarning("Add card fail, cardID=" + cardID);
        }
    }

    void RemoveCard(long uniqueID)
    {
        // A null list or a negative ID is ignored, and only the first card with this unique ID is
        // removed.
        if (uniqueID < 0 || cardList == null) return;
        var itemCount = cardList.Count;
        for (int i = 0; i < itemCount; ++i)
        {
            CardItem item = cardList[i];
            if (item.UniqueID == uniqueID)
            {
                // Breaking right after RemoveAt keeps the index and the cached itemCount from
                // running past the shrunk list.
                cardList.RemoveAt(i);
                if (OnCardListUpdated != null)
                    OnCardListUpdated(cardList);
                break;
            }
        }
    }

    /// <summary>
    /// 賣出卡牌
    /// </summary>
    public void CommandSell(List<CardItem> cardItemList)
    {
        // Selling needs between 1 and CardCommonData.SellLimit cards, and other counts return
        // silently. cardItemList must not be null.
        if (cardItemList.Count <= 0 || cardItemList.Count > CardCommonData.SellLimit)
            return;

        foreach (var item in cardItemList)
        {
            // If any selected card's unique ID equals PlayerInfoData.AgentUID, the whole sale is
            // refused with message 1561 and nothing is sent.
            if (item.UniqueID == PlayerDataModule.Instance.PlayerInfoData.AgentUID)
            {
                DNMTools.ShowMessage(1561);
                return;
            }
        }

        // Several cards go in one SellCardListReq, while a single card uses SellCardReq, so the
        // loop below runs exactly once. Cards are not removed locally; they leave cardList through
        // Delete entries in UpdateSyncData.
        if (cardItemList.Count > 1)
        {
            SellCardListReq command = new SellCardListReq();
            foreach (var item in cardItemList)
                command.listCardSellList.Add(item.UniqueID);
            Singleton<GameServerService>.Instance.SendCommand(command, SellResultHandler);
        }
        else
        {
            foreach (var item in cardItemList)
            {
                SellCardReq command = new SellCardReq();
                command.Target = item.UniqueID;
                Singleton<GameServerService>.Instance.SendCommand(command, SellResultHandler);
            }
        }
    }

    /// <summary>
    /// 融合卡牌
    /// </summary>
    public void CommandUpgrade(CardItem target, List<CardItem> materialList)
    {
        // Fusion takes 1 to CardCommonData.UpgradeLimit materials, and other counts return
        // silently. target must not be null.
        if (materialList.Count == 0 || materialList.Count > CardCommonData.UpgradeLimit)
            return;

        foreach (var item in materialList)
        {
            // Uses the same AgentUID refusal as CommandSell.
            if (item.UniqueID == PlayerDataModule.Instance.PlayerInfoData.AgentUID)
            {
                DNMTools.ShowMessage(1561);
                return;
            }
        }

        UpgradeCardReq command = new UpgradeCardReq();
        List<Int64> list = new List<Int64>();
        foreach (var item in materialList)
            list.Add(item.UniqueID);
        command.Target = target.UniqueID;
        command.MaterialList = list;
        // The outcome is delivered only through OnCardFusionComplete from UpgradeCardHandler.
        Singleton<GameServerService>.Instance.SendCommand(command, UpgradeCardHandler);
    }

    void UpgradeCardHandler(ServerServiceEvent evt)
    {
        // A reply of another type raises no event. Failure shows the error popup and reports
        // (false, 0); success reports true with the response's multiply value.
        UpgradeCardRes response = evt.data as UpgradeCardRes;
        if (response != null)
        {
            if (response.iResultValue != Response_Result.success_Upgrade)
            {
                PopupError(response.iResultValue);
                if (OnCardFusionComplete != null)
                    OnCardFusionComplete(false,0);
            }
            else
            {
                if (OnCardFusionComplete != null)
                    OnCardFusionComplete(true, response.multiply);
            }
        }
    }

    /// <summary>
    /// 進化卡牌
    /// </summary>
    public void CommandEvolve(CardItem target, List<CardItem> materialList, Action<bool> callback = null)
    {
        // Unlike the other commands, every early exit here also calls the callback with false.
        // Message 1555 is shown for no materials and 1561 for the AgentUID card.
        if (materialList == null || materialList.Count <= 0)
        {
            DNMTools.ShowMessage(1555);
            if (callback != null)
                callback(false);
            return;
        }

        foreach (var item in materialList)
        {
            if (item.UniqueID == PlayerDataModule.Instance.PlayerInfoData.AgentUID)
            {
                DNMTools.ShowMessage(1561);
                if (callback != null)
                    callback(false);
                return;
            }
        }

        EvolveCardReq command = new EvolveCardReq();
        List<Int64> list = new List<Int64>();
        foreach (var item in materialList)
        {
            // Null entries are left out of the request's material list.
            if (item != null)
            {
                list.Add(item.UniqueID);
            }
        }
        command.Target = target.UniqueID;
        command.MaterialList = list;

        // true is reported only for success_Card. Any other result, or a reply that is not an
        // EvolveCardRes, gives false, and no popup is shown for failures.
        Singleton<GameServerService>.Instance.SendCommand(command, (ServerServiceEvent evt) =>
        {
            EvolveCardRes response = evt.data as EvolveCardRes;
            if (response != null && response.iResultValue == Response_Result.success_Card)
            {
                if (callback != null)
                    callback(true);
            }
            else
            {
                if (callback != null)
                    callback(false);
            }
        });
    }

    /// <summary>
    /// 強化卡牌
    /// </summary>
    public void CommandEnhance(CardItem target, List<TradeItemInfo> materialList, CardEnhanceType type)
    {
        // An empty material list shows message 1555 and sends nothing, and no event fires in that
        // case.
        if (materialList == null || materialList.Count <= 0)
        {
            DNMTools.ShowMessage(1555);
            return;
        }
        // The enhance type is sent as a byte.
        EnhanceCardReq command = new EnhanceCardReq()
        {
            Target = target.UniqueID,
            MaterialList = materialList,
            EnhanceType = (byte)type
        };
        Singleton<GameServerService>.Instance.SendCommand(command, EnhanceCardHandler);
    }

    void EnhanceCardHandler(ServerServiceEvent evt)
    {
        // Three result codes count as success and map to GOOD, EXCELLENT for big and SUPER for
        // super. Anything else shows the error popup and reports FAIL. The event carries the
        // EnhanceSuccessType as a byte, and a reply of another type raises nothing.
        EnhanceCardRes response = evt.data as EnhanceCardRes;
        if (response != null)
        {
            if (response.iResultValue != Response_Result.success_Enhance
                && response.iResultValue != Response_Result.success_Big_Enhance
                && response.iResultValue != Response_Result.success_Super_Enhance)
            {
                PopupError(response.iResultValue);
                if (OnCardEnhanceComplete != null)
                    OnCardEnhanceComplete((byte)EnhanceSuccessType.FAIL);
            }
            else
            {
                var successType = EnhanceSuccessType.GOOD;
                if (response.iResultValue == Response_Result.success_Big_Enhance)
                {
                    successType = EnhanceSuccessType.EXCELLENT;
                }
                else if (response.iResultValue == Response_Result.success_Super_Enhance)
                {
                    successType = EnhanceSuccessType.SUPER;
                }
                if (OnCardEnhanceComplete != null)
                    OnCardEnhanceComplete((byte)successType);
            }
        }
    }

    /// <summary>
    /// 更新所有卡牌狀態
    /// </summary>
    public void UpdateAllCardState()
    {
        // Recomputes each card's state from party membership and requires a loaded list.
        foreach (CardItem item in cardList)
            item.ChangeState(GetCardState(item));
    }

    /// <summary>
    /// Unique IDs with no matching card are skipped by the single-UID overloads.
    /// </summary>
    public void UpdateCardState(List<long> cardUIDs, CardState state)
    {
        foreach (long uid in cardUIDs)
            UpdateCardState(uid, state);
    }

    public void UpdateCardState(List<long> cardUIDs)
    {
        foreach (long uid in cardUIDs)
            UpdateCardState(uid);
    }

    /// <summary>
    /// 變更卡牌狀態
    /// </summary>
    public void UpdateCardState(long cardUID, CardState state)
    {
        // Sets the given state without checking party membership.
        CardItem item = FindCardByUID(cardUID);
        if (item != null)
            item.ChangeState(state);
    }

    /// <summary>
    /// 更新卡牌狀態
    /// </summary>
    public void UpdateCardState(long cardUID)
    {
        // Derives the state with GetCardState instead of taking one.
        CardItem item = FindCardByUID(cardUID);
        if (item != null)
            item.ChangeState(GetCardState(item));
    }
    
    /// <summary>
    /// 取得卡牌狀態
    /// </summary>
    public CardState GetCardState(CardItem item)
    {
        // A card in no party is IDLE. In any party whose GroupIndex equals SelectedPartyIndex it
        // is MAIN_PARTY, otherwise SUB_PARTY. Example: parties with GroupIndex 0 and 2 give
        // MAIN_PARTY when the selected index is 2 and SUB_PARTY when it is 1.
        CardState state = CardState.IDLE;
        List<PartyItem> partyList = PartyModule.Instance.ListCardPartys(item.UniqueID);
        if (partyList != null && partyList.Count != 0)
        {
            foreach (PartyItem party in partyList)
            {
                if (party.GroupIndex == PartyModule.Instance.SelectedPartyIndex)
                {
                    state = CardState.MAIN_PARTY;
                    break;
                }
            }
            if (state != CardState.MAIN_PARTY)
                state = CardState.SUB_PARTY;
        }
        return state;
    }

    void SellResultHandler(ServerServiceEvent evt)
    {
        // Hard cast to the shared GameServerRes base, which lets both sell request types use this
        // handler. Any result other than success_Upgrade shows PopupError, and that code itself
        // does nothing locally.
        GameServerRes response = (GameServerRes)evt.data;
        if (response.iResultValue == Response_Result.success_Upgrade)
        {
        }
        else
        {
            PopupError(response.iResultValue);
        }
    }

    //=================================================================================================================
    #region 同步指令

    public override void UpdateSyncData(GameServerRes res)
    {
        // Without notify data nothing happens, and OnSyncDataUpdated is also skipped.
        var cardInfo = res.CardNotifyInfo;
        if (cardInfo == null || cardInfo.dicMultipleNotifyInfo == null)
            return;

        // 未初始化前不做任何通知事件
        if (!IsInitialized)
            return;

        // Outer keys are card unique IDs as strings. Each inner entry names a NotifyType and
        // carries an Int64 whose meaning depends on that type: a card ID for Add, and an
        // experience, rarity, skill or equipment value for the others. Delete ignores the value.
        foreach (KeyValuePair<string, NotifyCardInfo> kvpNotifyItem in cardInfo.dicMultipleNotifyInfo)
        {
            Int64 uniqueID;
            if (!Int64.TryParse(kvpNotifyItem.Key, out uniqueID))
            {
                Debug.LogWarning("Sync card data fail, can't convert uniqueID to Int64");
                continue;
            }
            foreach (KeyValuePair<string, Int64> kvpNotifyInfo in kvpNotifyItem.Value.dicNotifyInfo)
            {
                NotifyCardInfo.NotifyType notifyType = 
                    (NotifyCardInfo.NotifyType)(Int16)Enum.Parse(typeof(NotifyCardInfo.NotifyType), kvpNotifyInfo.Key);

                switch (notifyType)
                {
                    case NotifyCardInfo.NotifyType.Add:
                        // Convert.ToInt32 throws OverflowException when the value is outside the
                        // Int32 range, which aborts the rest of the sync.
                        AddCard(uniqueID, Convert.ToInt32(kvpNotifyInfo.Value));
                        break;
                    case NotifyCardInfo.NotifyType.Delete:
                        RemoveCard(uniqueID);
                        break;
                    case NotifyCardInfo.NotifyType.EXP:
                        // Missing cards are logged for EXP, Rare and slot updates. Leader-skill
                        // and enhance-experience updates for a missing card are dropped silently.
                        var cardItem = FindCardByUID(uniqueID);
                        if (cardItem != null)
                        {
                            cardItem.UpdateExp(Convert.ToInt32(kvpNotifyInfo.Value));
                        }
                        else
                        {
                            Debug.LogWarning("Can't update card exp, card not found, uid=" + uniqueID);
                        }
                        break;
                    case NotifyCardInfo.NotifyType.Rare:
                        var cardItem2 = FindCardByUID(uniqueID);
                        if (cardItem2 != null)
                        {
                            cardItem2.UpdateRare(Convert.ToInt32(kvpNotifyInfo.Value));
                        }
                        else
                        {
                            Debug.LogWarning("Can't update card grade, card not found, uid=" + uniqueID);
                        }
                        break;
                    case NotifyCardInfo.NotifyType.LeaderAbility1:
                        var card = FindCardByUID(uniqueID);
                        if (card != null)
                        {
                            card.UpdateLeaderSkill((Int32)kvpNotifyInfo.Value);
                        }
                        break;
                    case NotifyCardInfo.NotifyType.LeaderAbility2:
                        var card1 = FindCardByUID(uniqueID);
                        if (card1 != null)
                        {
                            card1.UpdateLeaderSkil2((Int32)kvpNotifyInfo.Value);
                        }
                        break;
                    case NotifyCardInfo.NotifyType.HPEnhanceExp:
                    case NotifyCardInfo.NotifyType.AtkEnhanceExp:
                    case NotifyCardInfo.NotifyType.DefEnhanceExp:
                        var cardItem1 = FindCardByUID(uniqueID);
                        if (cardItem1 != null)
                        {
                            // notifyType is passed along with the value, so one call serves all
                            // three enhance-experience kinds.
                            cardItem1.UpdateEnhanceExp(notifyType, (Int32)kvpNotifyInfo.Value);
                        }
                        break;
                    case NotifyCardInfo.NotifyType.SlotWeapon:
                    case NotifyCardInfo.NotifyType.SlotBody:
                    case NotifyCardInfo.NotifyType.SlotArm:
                    case NotifyCardInfo.NotifyType.SlotHead:
                    case NotifyCardInfo.NotifyType.SlotFeet:
                    case NotifyCardInfo.NotifyType.SlotAbility1:
                    case NotifyCardInfo.NotifyType.SlotRing:
                    case NotifyCardInfo.NotifyType.SlotAbility2:
                        var cardItemQ = FindCardByUID(uniqueID);
                        if (cardItemQ != null)
                        {
                            // Slot notifications map onto item slot types. SlotArm maps to
                            // HAND_SLOT, and the two ability slots map to MAIN_SKILL_SLOT and
                            // SUB_SKILL_SLOT.
                            ItemType type = ItemType.NONE;
                            if (notifyType == NotifyCardInfo.NotifyType.SlotRing)
                            {
                                type = ItemType.RING_SLOT;
                            }
                            else if (notifyType == NotifyCardInfo.NotifyType.SlotWeapon)
                            {
                                type = ItemType.WEAPON_SLOT;
                            }
                            else if (notifyType == NotifyCardInfo.NotifyType.SlotBody)
                            {
                                type = ItemType.BODY_SLOT;
                            }
                            else if (notifyType == NotifyCardInfo.NotifyType.SlotArm)
                            {
                                type = ItemType.HAND_SLOT;
                            }
                            else if (notifyType == NotifyCardInfo.NotifyType.SlotHead)
                            {
                                type = ItemType.HEAD_SLOT;
                            }
                            else if (notifyType == NotifyCardInfo.NotifyType.SlotFeet)
                            {
                                type = ItemType.FEET_SLOT;
                            }
                            else if (notifyType == NotifyCardInfo.NotifyType.SlotAbility1)
                            {
                                type = ItemType.MAIN_SKILL_SLOT;
                            }
                            else if (notifyType == NotifyCardInfo.NotifyType.SlotAbility2)
                            {
                                type = ItemType.SUB_SKILL_SLOT;
                            }
                            else
                            {
                                Debug.LogWarning("Can't update card equipment, card not found, uid=" + uniqueID);
                            }
                            // The equipment value is applied even when no ItemType was matched. In
                            // that case it goes in as ItemType.NONE.
                            cardItemQ.UpdateEquipment(Convert.ToInt32(kvpNotifyInfo.Value), type);
                        }
                        else
                        {
                            Debug.LogWarning("Can't update card equipment, card not found, uid=" + uniqueID);
                        }
                        break;
                }
            }
        }

        // Fires once after all entries are processed, whether or not any entry matched a handled
        // type. Notify types without a case are ignored.
        if (OnSyncDataUpdated != null)
            OnSyncDataUpdated();
    }

    #endregion

    /// <summary>
    /// 卡牌是否為取得狀態
    /// </summary>
    public bool IsNewCard(int nCardID)
    {
        // A missing key or REC gives true and GET gives false; a null dictionary or non-positive
        // ID gives false. Example: with {"101": GET, "102": REC}, IDs 101, 102 and 103 give false,
        // true and true.
        if (dicCarGetStatus == null)
        {
            return false;
        }

        if (nCardID <= 0)
        {
            return false;
        }

        short nStatus = 0;
        if (dicCarGetStatus.TryGetValue(nCardID.ToString(), out nStatus))
        {
            if (nStatus == (short)CardGetStatusType.REC)
            {
                return true;
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Records a card ID as REC only the first time. An existing entry, including GET, is left as
    /// is, so a card already seen is not marked new again.
    /// </summary>
    public void GetNewCard(int nCardID)
    {
        if (dicCarGetStatus == null)
        {
            return;
        }

        if (nCardID <= 0)
        {
            return;
        }

        if (dicCarGetStatus.ContainsKey(nCardID.ToString()))
        {
            return;
        }

        dicCarGetStatus.Add(nCardID.ToString(), (short)CardGetStatusType.REC);
    }

    public void UpdataCardGetStatus()
    {
        if (dicCarGetStatus == null || dicCarGetStatus.Count <= 0)
        {
            return;
        }

        // Keys are copied first because assigning through the indexer while enumerating the same
        // dictionary can invalidate the enumerator.
        List<string> keylist = new List<string>();
        foreach (var kv in dicCarGetStatus)
        {
            if (string.IsNullOrEmpty(kv.Key))
            {
                continue;
            }
            keylist.Add(kv.Key);
        }

        foreach (var k in keylist)
        {
            if (string.IsNullOrEmpty(k))
            {
                continue;
            }

            if (dicCarGetStatus.ContainsKey(k))
            {
                // Every recorded ID becomes GET, so afterwards IsNewCard reports only IDs with no
                // entry at all as new. The result is then written back.
                dicCarGetStatus[k] = (short)CardGetStatusType.GET;
            }
        }

        SaveCardGetStatus();
    }

    public void SaveCardGetStatus()
    {
        if (dicCarGetStatus == null || dicCarGetStatus.Count <= 0)
        {
            return;
        }
        // Writes back the same dictionary instance, and an empty dictionary is not saved.
        PlayerDataModule.Instance.LocalData.CardGetStatus = dicCarGetStatus;
    }

    public void SetPanelSortType(CardListType panelType, CardSortType cardSortType)
    {
        int type = (int)panelType;
        int sortType = (int)cardSortType;
        // Out-of-range panel or sort values are ignored. The key is the panel's enum value as a
        // string: panel 2 with sort value 5 stores "2" -> 5, replacing any earlier choice.
        if (type < 0 || type >= (int)CardListType.MAX)
        {
            return;
        }

        if (sortType < 0 || sortType >= (int)CardSortType.Count)
        {
            return;
        }
        if (PlayerDataModule.Instance.LocalData.CardListPanelSortType == null)
        {
            // Created with the default comparer, unlike the ordinal one used for CardGetStatus.
            PlayerDataModule.Instance.LocalData.CardListPanelSortType = new Dictionary<string, short>();
        }
        if (PlayerDataModule.Instance.LocalData.CardListPanelSortType.ContainsKey(type.ToString()))
        {
            PlayerDataModule.Instance.LocalData.CardListPanelSortType[type.ToString()] = (short)sortType;
        }
        else
        {
            PlayerDataModule.Instance.LocalData.CardListPanelSortType.Add(type.ToString(), (short)sortType);
        }
    }

    public int GetPanelSortType(CardListType panelType)
    {
        int type = (int)panelType;
        if (type < 0 || type >= (int)CardListType.MAX)
        {
            // An invalid panel and missing sort data both fall back to LEVEL.
            return (int)CardSortType.LEVEL;
        }

        if (PlayerDataModule.Instance.LocalData.CardListPanelSortType == null)
        {
            return (int)CardSortType.LEVEL;
        }
        short sortType = (int)CardSortType.LEVEL;
        // TryGetValue writes default(short), which is 0, into sortType when the key is missing. An
        // unsaved panel therefore returns 0 rather than the initializer.
        PlayerDataModule.Instance.LocalData.CardListPanelSortType.TryGetValue(type.ToString(), out sortType);
        return sortType;
    }

    public bool IsNewGet(long uniqueID)
    {
        if (PlayerDataModule.Instance.LocalData.newCardUIDList == null || PlayerDataModule.Instance.LocalData.newCardUIDList.Count <= 0)
        {
            return false;
        }
        // newCardUIDList is filled by AddCard, so this is true for cards added through sync since
        // the last ClearNewCardList.
        return PlayerDataModule.Instance.LocalData.newCardUIDList.Contains(uniqueID);
    }

    public void ClearNewCardList()
    {
        if (PlayerDataModule.Instance.LocalData.newCardUIDList == null || PlayerDataModule.Instance.LocalData.newCardUIDList.Count <= 0)
        {
            return;
        }
        // Clears in place, keeping the same list object in local data.
        PlayerDataModule.Instance.LocalData.newCardUIDList.Clear();
    }

    #endregion
}

/*
 * Renders one row of a trade list: up to three required inputs and one product, each with an icon,
 * a fragment marker, a background frame and a star rank, plus an "owned of required" label for
 * each input that is coloured by availability. Redraw hides every widget and clears CardList, then
 * fills each input slot through SetTransactionItem. That method asks GetRewardConditionStringEx
 * how much the player holds, and for card inputs that call also appends usable card IDs to
 * CardList. Any input that is not fully met clears IsItemChangeable, which then decides whether
 * the exchange button is enabled. A click sends the trade ID with the CardList gathered by the
 * latest Redraw, so a redraw must happen before a click can send cards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DivinaMProtocol.Territory;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using Galnevia.Common;

public class TransactionItemRenderer : AbstractItemRenderer
{
    #region Public 字段



    /// <summary>
    /// Label colour for inputs that are not fully met, whether nothing is owned or only part of the
    /// amount.
    /// </summary>
    public Color disableColor;
    /// <summary>
    /// Label colour for an input whose required amount is fully owned.
    /// </summary>
    public Color finishColor;

    /// <summary>
    /// Per-input widget arrays, indexed by slot 0 to 2; ResetIcon indexes all three slots of every
    /// array, so each array needs at least three elements.
    /// </summary>
    public DNMIcon[] ItemReward;
    public UISprite[] SpriteNormalReward;
    public UISprite[] SpriteBackGroundReward;
    public UISprite[] SpriteFragment;
    public UILabel[] LabelCondition;
    public UISprite[] SpriteCardBackGround;
    public UISprite[] SpriteIconRank;


    /// <summary>
    /// Product-side widgets, one of each, matching the per-input arrays; the product slot has no
    /// availability colouring.
    /// </summary>
    public DNMIcon ItemRewardProduct;
    public UISprite SpriteNormalRewardProduct;
    public UISprite SpriteBackGroundRewardProduct;
    public UISprite SpriteFragmentProduct;
    public UILabel LabelConditionProduct;
    public UISprite SpriteCardBackGroundProduct;
    public UISprite SpriteIconRankProduct;

    public UIButton ExchangeButton;

    public UILabel TradeNameLabel;
    public UILabel EndTimeLabel;
    public UILabel ExchangeTimes;

    /// <summary>
    /// Tint for DNMIcon targets when an input is met; ResetIcon also restores it on every redraw.
    /// </summary>
    public Color itemNormalColor = new Color(1, 1, 1);
    /// <summary>
    /// Tint for plain sprite icons of an input that is fully met.
    /// </summary>
    public Color iconNormalColor = new Color(0.5f, 0.5f, 0.5f);
    /// <summary>
    /// Tint for icons of unmet inputs; ResetIcon also applies it to every sprite icon.
    /// </summary>
    public Color iconDisableColor = new Color(0.25f, 0.25f, 0.25f);

    #endregion Public 字段



    #region Private 字段




    /// <summary>
    /// 交易是否可以进行
    /// </summary>
    private bool IsItemChangeable = true;

    /// <summary>
    /// 这次交易使用到的卡片列表
    /// </summary>
    private List<long> CardList = new List<long>();

    #endregion Private 字段



    #region 激活

    /// <summary>
    /// The base Awake runs first, then the click handler is registered once for this component's
    /// lifetime.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        EventDelegate.Add(ExchangeButton.onClick, ExchangeBtnClickHandler);
    }

    #endregion 激活

    #region 刷新

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void Initialize()
    {
        Invalidate(false);
    }

    /// <summary>
    /// 重新刷新
    /// </summary>
    protected override void Redraw()
    {
        // Anything other than a TransactionCacheData leaves the row exactly as it was.
        TransactionCacheData cacheData = data as TransactionCacheData;

        if (cacheData == null)
            return;

        // Resetting first hides every slot, so slots that are not filled below stay hidden. It
        // also empties CardList, so cards gathered by an earlier draw are not sent.
        ResetIcon();

        // A maximum of 0 means no exchanges remain: the button is disabled, all texts are blanked
        // and every slot stays hidden. The value -1 is handled further down as "no count shown".
        if (cacheData.ExchangableMaxTimes == 0)
        {
            IsItemChangeable = false;
            ExchangeButton.isEnabled = false;
            TradeNameLabel.text = string.Empty;
            ExchangeTimes.text = string.Empty;
            EndTimeLabel.text = string.Empty;
            return;
        }

        //兑换条件数必须读配置数
        if (cacheData.m_ListTransactions.Count > 3 || cacheData.m_ListTransactions.Count <= 0)
        {
            // An input count outside 1..3 returns right after the reset; the slots stay hidden,
            // and the button and labels keep their earlier state.
            return;
        }

        // Set to true before the slots are filled because each SetTransactionItem call can only
        // clear it; it stays true only if every non-null input is fully met.
        IsItemChangeable = true;

        // Slots 0, 1 and 2 are filled in order; a null entry skips its slot, which stays hidden
        // and leaves the flag unchanged.
        if (cacheData.m_ListTransactions.Count >= 1)
        {
            if (cacheData.m_ListTransactions[0] != null)
            {
                SetTransactionItem(0, (DivinaMProtocol.ExchangeType)cacheData.m_ListTransactions[0].m_ExchangeType,
                                        cacheData.m_ListTransactions[0].m_ExchangeItem,
                                        cacheData.m_ListTransactions[0].m_ExchangeNumber);
            }
        }

        if (cacheData.m_ListTransactions.Count >= 2)
        {
            if (cacheData.m_ListTransactions[1] != null)
            {
                SetTransactionItem(1, (DivinaMProtocol.ExchangeType)cacheData.m_ListTransactions[1].m_ExchangeType,
                                        cacheData.m_ListTransactions[1].m_ExchangeItem,
                                        cacheData.m_ListTransactions[1].m_ExchangeNumber);
            }
        }

        if (cacheData.m_ListTransactions.Count >= 3)
        {
            if (cacheData.m_ListTransactions[2] != null)
            {
                SetTransactionItem(2, (DivinaMProtocol.ExchangeType)cacheData.m_ListTransactions[2].m_ExchangeType,
                                        cacheData.m_ListTransactions[2].m_ExchangeItem,
                                        cacheData.m_ListTransactions[2].m_ExchangeNumber);
            }
        }

        //交易物品
        SetProductItem((DivinaMProtocol.ExchangeType)cacheData.m_ProductItem.m_ExchangeType,
                        cacheData.m_ProductItem.m_ExchangeItem,
                        cacheData.m_ProductItem.m_ExchangeNumber);

        //交易名称
        DataTable dt = ConstDataReader.Instance.GetTable("TRANSACTION_NAME");
        // The display name is looked up by the trade ID; if no row is found, the label is blanked.
        TRANSACTION_NAME tName = dt.GetRow<TRANSACTION_NAME>(cacheData.m_ID);
        if (tName != null && TradeNameLabel != null)
        {
            TradeNameLabel.text = tName.s_GROUP;
        }
        else
        {
            TradeNameLabel.text = string.Empty;
        }

        //交易次数

        string timeText = ConstDataUtil.GetUIText(915);

        // A value of -1 shows no count. Any other value replaces $V1 in UI text 915; for example,
        // 5 remaining turns $V1 into "5".
        if (cacheData.ExchangableMaxTimes != -1)
        {
            ExchangeTimes.text = timeText.Replace("$V1", cacheData.ExchangableMaxTimes.ToString());
        }
        else
        {
            ExchangeTimes.text = string.Empty;
        }

        //交易截止日期
        if (cacheData.ExchangableEndTime > 0)
        {
            // A positive end time is treated as a Unix timestamp and converted. UI text 916 then
            // receives the month, the day, and the hour and minute padded to two digits, so 9 and
            // 5 become "09" and "05".
            DateTime endTime = ServerTime.UnixTimeStampToDateTime(cacheData.ExchangableEndTime);
            string text = ConstDataUtil.GetUIText(916);
            EndTimeLabel.text = text.Replace("$V1", endTime.Month.ToString()).
                Replace("$V2", endTime.Day.ToString()).
                Replace("$V3", endTime.Hour.ToString("00")).
                Replace("$V4", endTime.Minute.ToString("00"));
        }
        else
        {
            // Zero or a negative value means no deadline is shown.
            EndTimeLabel.text = string.Empty;
        }

        // The button is enabled only after all inputs have had the chance to clear the flag.
        ExchangeButton.isEnabled = IsItemChangeable;
    }

    /// <summary>
    /// 重置界面所有的Icon
    /// </summary>
    private void ResetIcon()
    {
        // Always walks three slots, whatever the current input count.
        for (int idx = 0; idx < 3; idx++)
        {
            if (ItemReward[idx] != null)
            {
                // Item icons get the normal tint back and sprite icons are dimmed, so stale
                // colours from a previous trade do not carry over.
                ItemReward[idx].Target.color = itemNormalColor;
            }

            if (SpriteNormalReward[idx] != null)
            {
                SpriteNormalReward[idx].color = iconDisableColor;
            }

            // Every widget of the slot is hidden; SetTransactionItem re-enables only the widgets
            // that apply to that input.
            NGUITools.SetActive(ItemReward[idx].gameObject, false, false);
            NGUITools.SetActive(SpriteNormalReward[idx].gameObject, false, false);
            NGUITools.SetActive(SpriteBackGroundReward[idx].gameObject, false, false);
            NGUITools.SetActive(SpriteFragment[idx].gameObject, false, false);
            NGUITools.SetActive(LabelCondition[idx].gameObject, false, false);
            NGUITools.SetActive(SpriteCardBackGround[idx].gameObject, false, false);
            NGUITools.SetActive(SpriteIconRank[idx].gameObject, false, false);
        }

        // The product's generic background is not hidden here; SetProductItem turns it or the card
        // frame on.
        NGUITools.SetActive(ItemRewardProduct.gameObject, false, false);
        NGUITools.SetActive(SpriteNormalRewardProduct.gameObject, false, false);
        NGUITools.SetActive(SpriteFragmentProduct.gameObject, false, false);
        NGUITools.SetActive(SpriteCardBackGroundProduct.gameObject, false, false);
        NGUITools.SetActive(SpriteIconRankProduct.gameObject, false, false);

        // Required because GetRewardConditionStringEx appends to this list; without clearing it,
        // card IDs would pile up across redraws.
        CardList.Clear();
    }
    #endregion 刷新

    #region 点击事件

    /// <summary>
    /// 兑换按钮点击
    /// </summary>
    private void ExchangeBtnClickHandler()
    {
        // When any input is unmet, the player sees UI text 962 and no request is sent.
        if (!IsItemChangeable)
        {
            //兑换条件不足
            string text = ConstDataUtil.GetUIText(962);
            DNMTools.ShowMessage(text);
            return;
        }

        TransactionCacheData cacheData = data as TransactionCacheData;
        if (cacheData != null)
        {
            // The request carries the trade ID and the card unique IDs reserved by the last
            // Redraw; for trades without card inputs the list is empty.
            TransactionReq req = new TransactionReq();
            req.m_iTransactionID = cacheData.m_ID;
            req.m_listCards = CardList;

            Singleton<GameServerService>.Instance.SendCommand(req);
        }
    }

    #endregion 点击事件



    #region Private 方法

    /// <summary>
    /// Fills one input slot. An index outside 0..2 logs a message and returns without touching the
    /// row or the flag.
    /// </summary>
    private void SetTransactionItem(int index, DivinaMProtocol.ExchangeType type, int param, int num)
    {
        if (index > 2 || index < 0)
        {
            Debug.Log("Index out of range");
            return;
        }

        // For types other than Item, Card and Fragment, the amount replaces the ID, so icon lookup
        // and intensity use the amount. For example, a Gold input with param 0 and num 500
        // continues with param 500.
        if (type != DivinaMProtocol.ExchangeType.Item
            && type != DivinaMProtocol.ExchangeType.Card
            && type != DivinaMProtocol.ExchangeType.Fragment)
        {
            param = num;
        }

        // The struct decides whether a DNMIcon or a plain sprite is used, whether the fragment
        // marker applies, and which icon type or sprite name to show.
        DNMTools.RewardItemStruct itemStruct = DNMTools.GetRewardItemStruct(type, param, num);

        if (SpriteBackGroundReward[index] != null)
        {
            // The background shows for any type except None; for cards and fragments the frame
            // choice further down replaces it.
            NGUITools.SetActive(SpriteBackGroundReward[index].gameObject, type != DivinaMProtocol.ExchangeType.None);
        }

        if (ItemReward[index] != null)
        {
            // Item-like entries use the DNMIcon; other entries use the plain sprite shown just
            // below.
            NGUITools.SetActive(ItemReward[index].gameObject, itemStruct.IsItem, false);
            if (itemStruct.IsItem)
            {
                ItemReward[index].Type = itemStruct.itemIconType;
                ItemReward[index].UpdateValue(param);
            }
        }

        if (SpriteNormalReward[index] != null)
        {
            NGUITools.SetActive(SpriteNormalReward[index].gameObject, !itemStruct.IsItem, false);
            SpriteNormalReward[index].spriteName = itemStruct.normalRewardIconName;
        }

        if (SpriteFragment[index] != null)
        {
            // The fragment marker needs both a real type and a struct that marks the entry as a
            // fragment.
            NGUITools.SetActive(SpriteFragment[index].gameObject, type != DivinaMProtocol.ExchangeType.None && itemStruct.IsFragment, false);
        }

        if (LabelCondition[index] != null)
        {
            //-1没有可用道具，0道具不足，1达成交易条件
            int transactionStatus = 0;


            // Besides building the label, this call appends usable card IDs to CardList for Card
            // inputs. The status it returns is -1 when nothing is owned, 0 when only part is owned
            // and 1 when the amount is fully met.
            LabelCondition[index].text = GetRewardConditionStringEx(type, param, num, ref transactionStatus);

            // Status -1 and status 0 are handled the same way: both dim the label and the icons
            // and block the exchange.
            if (transactionStatus == -1)
            {
                LabelCondition[index].color = disableColor;

                IsItemChangeable = false;

                if (ItemReward[index] != null)
                {
                    ItemReward[index].Target.color = iconDisableColor;
                }

                if (SpriteNormalReward[index] != null)
                {
                    SpriteNormalReward[index].color = iconDisableColor;
                }
            }
            else if (transactionStatus == 1)
            {
                // Only a fully met input keeps its icons at the normal tint and leaves the flag
                // untouched.
                LabelCondition[index].color = finishColor;

                if (ItemReward[index] != null)
                {
                    ItemReward[index].Target.color = itemNormalColor;
                }

                if (SpriteNormalReward[index] != null)
                {
                    SpriteNormalReward[index].color = iconNormalColor;
                }
            }
            else
            {
                LabelCondition[index].color = disableColor;

                IsItemChangeable = false;

                if (ItemReward[index] != null)
                {
                    ItemReward[index].Target.color = iconDisableColor;
                }

                if (SpriteNormalReward[index] != null)
                {
                    SpriteNormalReward[index].color = iconDisableColor;
                }
            }

            // A None input hides its label, but its status was still applied above.
            NGUITools.SetActive(LabelCondition[index].gameObject, type != DivinaMProtocol.ExchangeType.None, false);
        }

        // For cards and fragments the card frame replaces the generic background, overriding the
        // earlier choice; this only happens when both sprites exist.
        if (SpriteCardBackGround[index] != null && SpriteBackGroundReward[index] != null)
        {
            bool isCardOrFragment = type == DivinaMProtocol.ExchangeType.Card || type == DivinaMProtocol.ExchangeType.Fragment;

            if (isCardOrFragment)
            {
                NGUITools.SetActive(SpriteCardBackGround[index].gameObject, true, false);
                NGUITools.SetActive(SpriteBackGroundReward[index].gameObject, false, false);
            }
            else
            {
                NGUITools.SetActive(SpriteCardBackGround[index].gameObject, false, false);
                NGUITools.SetActive(SpriteBackGroundReward[index].gameObject, true, false);
            }
        }

        if (SpriteIconRank[index] != null)
        {
            // The rank icon appears only when the intensity is above 0, and GetIntensity returns 0
            // for every currency-like type.
            int starLevel = GetIntensity(type, param);

            if (starLevel > 0)
            {
                SpriteIconRank[index].spriteName = ConstDataUtil.GetIntensityIconNameWithBG(starLevel);
                NGUITools.SetActive(SpriteIconRank[index].gameObject, true, false);
            }
            else
            {
                NGUITools.SetActive(SpriteIconRank[index].gameObject, false, false);
            }
        }
    }

    /// <summary>
    /// 设置交易的物品
    /// </summary>
    private void SetProductItem(DivinaMProtocol.ExchangeType type, int param, int num)
    {
        // The same amount-for-ID substitution as for the inputs, so the icon and intensity lookups
        // match.
        if (type != DivinaMProtocol.ExchangeType.Item
            && type != DivinaMProtocol.ExchangeType.Card
            && type != DivinaMProtocol.ExchangeType.Fragment)
        {
            param = num;
        }

        DNMTools.RewardItemStruct itemStruct = DNMTools.GetRewardItemStruct(type, param, num);

        if (ItemRewardProduct != null)
        {
            NGUITools.SetActive(ItemRewardProduct.gameObject, itemStruct.IsItem, false);
            if (itemStruct.IsItem)
            {
                ItemRewardProduct.Type = itemStruct.itemIconType;
                ItemRewardProduct.UpdateValue(param);
            }
        }

        if (SpriteNormalRewardProduct != null)
        {
            NGUITools.SetActive(SpriteNormalRewardProduct.gameObject, !itemStruct.IsItem, false);
            SpriteNormalRewardProduct.spriteName = itemStruct.normalRewardIconName;
        }

        if (SpriteFragmentProduct != null)
        {
            // Unlike the input slots, the product's fragment marker is not gated on the None type.
            NGUITools.SetActive(SpriteFragmentProduct.gameObject, itemStruct.IsFragment, false);
        }

        if (LabelConditionProduct != null)
        {
            // The product only shows its amount; for example, num 3 gives "X 3".
            LabelConditionProduct.text = string.Format("X {0}", num.ToString());
        }

        bool isCardOrFragment = type == DivinaMProtocol.ExchangeType.Card || type == DivinaMProtocol.ExchangeType.Fragment;

        if (SpriteCardBackGroundProduct != null && SpriteBackGroundRewardProduct != null)
        {
            if (isCardOrFragment)
            {
                NGUITools.SetActive(SpriteCardBackGroundProduct.gameObject, true, false);
                NGUITools.SetActive(SpriteBackGroundRewardProduct.gameObject, false, false);
            }
            else
            {
                NGUITools.SetActive(SpriteCardBackGroundProduct.gameObject, false, false);
                NGUITools.SetActive(SpriteBackGroundRewardProduct.gameObject, true, false);
            }
        }

        if (SpriteIconRankProduct != null)
        {
            int starLevel = GetIntensity(type, param);

            if (starLevel > 0)
            {
                SpriteIconRankProduct.spriteName = ConstDataUtil.GetIntensityIconNameWithBG(starLevel);
                NGUITools.SetActive(SpriteIconRankProduct.gameObject, true, false);
            }
            else
            {
                NGUITools.SetActive(SpriteIconRankProduct.gameObject, false, false);
            }
        }
    }

	/// <summary>
	/// 获得交易类型指定道具的等级（星级）
	/// </summary>
	/// <param name="type">类型</param>
	/// <param name="fullid">id</param>
	/// <returns>如果非卡片等道具或取值不成功，返回0</returns>
	public static int GetIntensity(DivinaMProtocol.ExchangeType type, int fullid)
	{
		// Item and Card read n_INTENSITY from their own rows. Fragment goes through its
		// IIIUSTRATIONS row to the card row named by n_EXCHANGE_ID. A missing row or any other
		// type leaves the result at 0. The method is public static so TransactionSuccess can use
		// it as well.
		int result = 0;
		if (type == DivinaMProtocol.ExchangeType.Item)
		{
			ITEM_DATA data = ConstDataUtil.GetRowData<ITEM_DATA>(fullid);
            if(null != data)
            {
                result = data.n_INTENSITY;
            }
		}
		else if (type == DivinaMProtocol.ExchangeType.Card)
		{
			CARD_DATA data = ConstDataUtil.GetRowData<CARD_DATA>(fullid);
            if(null != data)
            {
                result = data.n_INTENSITY;
            }
        }
		else if (type == DivinaMProtocol.ExchangeType.Fragment)
		{

			IIIUSTRATIONS iData = ConstDataUtil.GetRowData<IIIUSTRATIONS>(fullid);
            if(null != iData)
            {
                CARD_DATA cData = ConstDataUtil.GetRowData<CARD_DATA>(iData.n_EXCHANGE_ID);
                if(null != cData)
                {
                    result = cData.n_INTENSITY;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// 获得交易条件
    /// </summary>
    private string GetRewardConditionString(DivinaMProtocol.ExchangeType type, int param, int num, ref bool isAvaiable)
    {
        // Fills UI text 519 with $V1 set to the owned amount, capped at the requirement, and $V2
        // set to the requirement. For example, owning 7 with 5 needed gives 5 and 5 and sets
        // isAvaiable to true.
        string text = ConstDataUtil.GetUIText(519);

        int curNum = 0;

        switch (type)
        {
            case DivinaMProtocol.ExchangeType.Item:
                curNum = Math.Min(ModuleBase<ItemModule>.Instance.GetItemOwnNum(param), num);
                break;
            case DivinaMProtocol.ExchangeType.Gold:
                curNum = Math.Min(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold, num);
                break;
            case DivinaMProtocol.ExchangeType.Friend_Point:
                curNum = Math.Min((int)ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.FriendPoint, num);
                break;
            case DivinaMProtocol.ExchangeType.Action_Point:
                curNum = Math.Min((int)ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint, num);
                break;
            case DivinaMProtocol.ExchangeType.Diamond:
                curNum = Math.Min(ModuleBase<PlayerDataModule>.Instance.TotalDiamond, num);
                break;
            case DivinaMProtocol.ExchangeType.Card:
                curNum = Math.Min(ModuleBase<CardModule>.Instance.GetCardOwnNum(param), num);
                break;
            case DivinaMProtocol.ExchangeType.Fragment:
                curNum = Math.Min(ModuleBase<GalleryModule>.Instance.GetFragmentByGalleryID(param), num);
                break;
        }

        // Because the owned amount is capped by Math.Min, equality here means the player owns at
        // least num.
        isAvaiable = curNum == num;

        text = text.Replace("$V1", curNum.ToString());
        text = text.Replace("$V2", num.ToString());

        return text;
    }

    /// <summary>
    /// 获得交易条件
    /// </summary>
    private string GetRewardConditionStringEx(DivinaMProtocol.ExchangeType type, int param, int num, ref int iAvaiable)
    {
        // Uses the same text and capping as GetRewardConditionString. Items count only source
        // minus special stock, cards count only usable copies, and the result is a three-way
        // status rather than a bool.
        string text = ConstDataUtil.GetUIText(519);

        int curNum = 0;

        switch (type)
        {
            case DivinaMProtocol.ExchangeType.Item:
                int ownNumSource = 0;
                int ownNumSpecial = 0;
                // Only the source count minus the special count is usable; for example, 10 owned
                // with 4 special gives 6.
                ModuleBase<ItemModule>.Instance.GetItemOwnNum(param, out ownNumSource, out ownNumSpecial);
                curNum = Math.Min(ownNumSource - ownNumSpecial, num);
                
                break;
            case DivinaMProtocol.ExchangeType.Gold:
                curNum = Math.Min(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold, num);
                break;
            case DivinaMProtocol.ExchangeType.Friend_Point:
                curNum = Math.Min((int)ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.FriendPoint, num);
                break;
            case DivinaMProtocol.ExchangeType.Action_Point:
                curNum = Math.Min((int)ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint, num);
                break;
            case DivinaMProtocol.ExchangeType.Diamond:
                curNum = Math.Min(ModuleBase<PlayerDataModule>.Instance.TotalDiamond, num);
                break;
            case DivinaMProtocol.ExchangeType.Card:
                int availableNum = 0;
                // Cards are fetched by the half form of the full ID. Only IDLE, unprotected copies
                // count, and collection stops once num have been found.
                List<CardItem> cards = ModuleBase<CardModule>.Instance.GetCardListByCardID(ConstDataUtil.FullToHalf(param));
                foreach(CardItem item in cards)
                {
                    if(availableNum >= num)
                    {
                        break;
                    }


                    if(item.State == CardState.IDLE && !item.CardProtected)
                    {
                        // Each counted card is reserved in CardList for the request; for example,
                        // with 2 needed and 3 usable, only the first 2 are added.
                        CardList.Add(item.UniqueID);
                        availableNum++;
                    }
                }
                
                curNum = Math.Min(availableNum, num);
                break;
            case DivinaMProtocol.ExchangeType.Fragment:
                curNum = Math.Min(ModuleBase<GalleryModule>.Instance.GetFragmentByGalleryID(param), num);
                break;
        }

        //-1 条件不足
        //0 部分满足
        //1 获取材料充足
        if(curNum == 0)
        {
            iAvaiable = -1;
        }
        else if(curNum == num)
        {
            iAvaiable = 1;
        }
        else
        {
            iAvaiable = 0;
        }

        text = text.Replace("$V1", curNum.ToString());
        text = text.Replace("$V2", num.ToString());

        return text;
    }

    /// <summary>
    /// 通过日期获得UNIX时间戳
    /// </summary>
    /// <param name="dateTime">yyyyMMdd格式的日期</param>
    /// <returns>UNIX时间戳</returns>
    private int GetUnixTime(int dateTime)
    {
        // Splits a yyyyMMdd integer: integer division by 10000 gives the year, the remainder
        // divided by 100 gives the month, and the last two digits give the day. Hour and minute
        // are fixed at 0.
        int year = dateTime / 10000;
        int month = dateTime % 10000 / 100;
        int day = dateTime % 10000 % 100;
        int hour = 0;
        int minute = 0;

        return DNMTimerManager.DateTimeToUnixtime(year, month, day, hour, minute);
    }

    #endregion Private 方法


    #region 长按事件

    /// <summary>
    /// Each long-press handler sends its own message name with the whole row data up the GameObject
    /// hierarchy, so a receiver can tell which slot was pressed by the method name alone.
    /// </summary>
    private void OnLongPressNeed0()
    {
        base.SendMessageUpwards("OnItemDetailInfoClickNeed0", data);
    }

    private void OnLongPressNeed1()
    {
        base.SendMessageUpwards("OnItemDetailInfoClickNeed1", data);
    }

    private void OnLongPressNeed2()
    {
        base.SendMessageUpwards("OnItemDetailInfoClickNeed2", data);
    }

    private void OnLongPressProduct()
    {
        base.SendMessageUpwards("OnItemDetailInfoClickProduct", data);
    }

    #endregion 长按事件
}

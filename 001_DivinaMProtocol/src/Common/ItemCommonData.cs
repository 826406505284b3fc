/*
 * Models the item inventory. ItemInfo is one stack of an item, and ItemBag holds a list of stacks
 * and answers lookups by item ID or by unique ID. TradeItemInfo names an amount of one stack for a
 * trade, and NotifyItemInfo adds a unique item ID and a change-kind enum to its NotifyInfo<long>
 * base. Every bag lookup scans Items in order, so it reflects the list as it stands at the time of
 * the call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    //道具变更通知
    [Serializable]
    public class NotifyItemInfo
        : NotifyInfo<long>
    {
        //道具UniqueID
        [JsonName("a"), DefaultValue(0)]
        public long ItemUniqueID;

        public enum NotifyType : short
        {
            None = -1,
            Add = 0,
            Stack = 1,
            UpdateTime = 2,
            Delete = 3,
        }
    }

    //道具背包
    [Serializable]
    public class ItemBag
    {
        public void AddItem(ItemInfo item)
        {
            Items.Add(item);
        }

        /// <summary>
        /// Collects every stack whose item ID matches into a new list; the entries are the bag's
        /// own objects, not copies. With sortStack, stacks are ordered smallest first, so 5, 2, 9
        /// becomes 2, 5, 9. Subtracting two shorts in int cannot overflow. List.Sort may reorder
        /// stacks of equal size.
        /// </summary>
        public List<ItemInfo> GetItemsFromBag(int itemID, bool sortStack = false)
        {
            List<ItemInfo> result = new List<ItemInfo>();
            foreach (ItemInfo item in Items)
            {
                if (item.m_iItemID == itemID)
                {
                    result.Add(item);
                }
            }
            if (sortStack)
            {
                result.Sort((x, y) => x.m_iStack - y.m_iStack);
            }
            return result;
        }

        /// <summary>
        /// Adds up the stack sizes of all matching entries and gives 0 when the item is absent.
        /// </summary>
        public int GetItemAmountFromBag(int itemID)
        {
            int amount = 0;
            foreach (ItemInfo item in Items)
            {
                if (item.m_iItemID == itemID)
                {
                    amount += item.m_iStack;
                }
            }
            return amount;
        }

        /// <summary>
        /// Returns the first entry with that unique ID, or null when there is none.
        /// </summary>
        public ItemInfo GetItemFromBagByUID(long itemUID)
        {
            foreach (ItemInfo item in Items)
            {
                if (item.m_iUniqueID == itemUID)
                {
                    return item;
                }
            }
            return null;
        }

        //道具列表
        [JsonName("a")]
        public List<ItemInfo> Items = new List<ItemInfo>();
    }

    //道具信息
    [Serializable]
    public class ItemInfo
    {
        [JsonName("a"), DefaultValue(0L)]
        public long m_iUniqueID;

        [JsonName("b"), DefaultValue(0)]
        public int m_iItemID;

        [JsonName("c"), DefaultValue(0)]
        public short m_iStack;

        [JsonName("d"), DefaultValue(0)]
        public int m_iUpdateTime;

        /// <summary>
        /// Copies the fields one by one; all four are value types, so the copy shares nothing with
        /// the source.
        /// </summary>
        public ItemInfo Clone()
        {
            return new ItemInfo()
            {
                m_iUniqueID = m_iUniqueID,
                m_iItemID = m_iItemID,
                m_iStack = m_iStack,
                m_iUpdateTime = m_iUpdateTime
            };
        }
    }

    //交易道具信息
    [Serializable]
    public class TradeItemInfo
    {
        [JsonName("a"), DefaultValue(0L)]
        public long m_iItemUniqueID;

        [JsonName("b"), DefaultValue(0)]
        public int m_iItemID;

        [JsonName("c"), DefaultValue(0)]
        public short m_iAmount;
    }
}

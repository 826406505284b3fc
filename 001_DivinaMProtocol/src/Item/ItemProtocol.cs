/*
 * Defines the item messages: listing the bag, equipping one item or a list of items onto a card,
 * listing and setting pocket items per location, and selling one stack or several. Both sale
 * requests return the same GetDBflag constant. Each entry of a multi-sale uses the same a, b and c
 * keys for unique ID, item ID and amount as a single sale does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JsonFx.Json;

namespace DivinaMProtocol.Item
{
    //Table ItemProtocol

    //----------ItemList----------
    public class ItemListReq : GameServerReq
    { 
    }

    /// <summary>
    /// Wraps a whole ItemBag, so the items arrive under the bag's own key a inside this response's
    /// key a.
    /// </summary>
    public class ItemListRes : GameServerRes
    {
        //道具列表
        [JsonName("a"), DefaultValue(null)]
        public Common.ItemBag m_ItemBag;      
    }

    //----------ItemEquip----------
    public class ItemEquipReq : GameServerReq
    {
        //装备UniqueID
        [JsonName("a"), DefaultValue(0L)]
        public long m_iItemUniqueID;//装备的uid

        //角色UniqueID,如果是0,则为取消装备
        [JsonName("b"), DefaultValue(0L)]
        public long m_iCardUniqueID;//0时为取消装备
    }

    public class ItemEquipRes : GameServerRes
    {
        
    }

    //----------AutoItemEquip----------
    public class AutoItemEquipReq : GameServerReq
    {
        //装备列表
        [JsonName("a"), DefaultValue(null)]
        public List<long> m_listItemUniqueID;

        //角色UniqueID
        [JsonName("b"), DefaultValue(0L)]
        public long m_iCardUniqueID;//角色的uid
    }

    public class AutoItemEquipRes : GameServerRes
    {
    }

    //----------PocketItemList----------
    public class PocketItemListReq : GameServerReq
    { 
    }

    /// <summary>
    /// Keys are location numbers written as strings, and values are item IDs. For example, key "2"
    /// holds the item ID set for battle.
    /// </summary>
    public class PocketItemListRes : GameServerRes
    {
        /*
        location ：-1 1 2 
            -1：未设置
            1：英雄详细面板
            2：战斗
        关联int：预期的道具ID
        */
        [JsonName("a"), DefaultValue(null)]
        public Dictionary<string, int> m_dicPocketItem;
    }

    //----------PocketItemSetting----------
    public class PocketItemSettingReq : GameServerReq
    {
        //位置：1英雄详细面板 2战斗
        [JsonName("a"), DefaultValue((Byte)0)]
        public Byte m_iLocation;
        // 需要设定的道具ID，0取消设置
        [JsonName("b"), DefaultValue(0)]
        public int m_iItemID;
    }

    /// <summary>
    /// Returns the location and item ID under the request's keys.
    /// </summary>
    public class PocketItemSettingRes : GameServerRes
    {
        [JsonName("a"), DefaultValue((Byte)0)]
        public Byte m_iLocation;
        [JsonName("b"), DefaultValue(0)]
        public int m_iItemID; 
    }

    //----------ItemSell---------
    public class ItemSellReq : GameServerReq
    {
        //道具Unique ID
        [JsonName("a"), DefaultValue(0L)]
        public long m_iItemUniqueID;

        //道具ID
        [JsonName("b"), DefaultValue(0)]
        public int m_iItemID;

        //道具数量
        [JsonName("c"), DefaultValue((short)0)]
        public short m_iAmount;

        /// <summary>
        /// The amount is a short, so one sale can move at most 32767 units; m_iStack in ItemInfo is
        /// also a short.
        /// </summary>
        public override long GetDBflag()
        {
            return 70368744177792L;
        }
  
    }

    public class ItemSellRes : GameServerRes
    {
    }

    //一次性多出售
    public class SellListItemReq : GameServerReq
    {
        /// <summary>
        /// The list starts empty, so adding entries to a new request needs no null check.
        /// </summary>
        public override long GetDBflag()
        {
            return 70368744177792L;
        }

        //道具列表
        [JsonName("a")]
        public List<Common.TradeItemInfo> listItemSellList = new List<Common.TradeItemInfo>();
    }

    public class SellListItemRes : GameServerRes
    {
    }
}

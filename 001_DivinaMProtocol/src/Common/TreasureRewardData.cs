/*
 * Holds one treasure search result: a refresh time plus three reward slots, each an item ID, count
 * and type kept in parallel numbered fields. Each SetItem method fills one slot, and
 * CheckRewardData matches a claimed ID and count against the slots to decide what may be given.
 */
using System;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
	[Serializable]
    public class TreasureRewardData
    {
		[JsonName("a"), System.ComponentModel.DefaultValue(0)]
        public int updateTime;                  // 重新寻宝刷新时间点
        [System.ComponentModel.DefaultValue(0)]
        [JsonName("b")]
		public int rewardItem1;                  // 寻宝后产生出的奖励1的物品ID
        [System.ComponentModel.DefaultValue(0)]
        [JsonName("c")]
		public int rewardItemNum1;               // 寻宝后产生出的奖励1的物品数量
        [System.ComponentModel.DefaultValue(0)]
        [JsonName("d")]
		public int rewardItem2;                  // 寻宝后产生出的奖励2的物品ID
        [System.ComponentModel.DefaultValue(0)]
        [JsonName("e")]
		public int rewardItemNum2;               // 寻宝后产生出的奖励2的物品数量
        [System.ComponentModel.DefaultValue(0)]
        [JsonName("f")]
		public int rewardItem3;                  // 寻宝后产生出的奖励3的物品ID
		[System.ComponentModel.DefaultValue(0)]
        [JsonName("g")]
        public int rewardItemNum3;               // 寻宝后产生出的奖励3的物品数量
        [JsonName("h"), System.ComponentModel.DefaultValue(0)]
		public short rewardItemType1;            // 寻宝后产生出的奖励物品1的类型
		[JsonName("i"), System.ComponentModel.DefaultValue(0)]
		public short rewardItemType2;            // 寻宝后产生出的奖励物品2的类型
		[JsonName("j"), System.ComponentModel.DefaultValue(0)]
		public short rewardItemType3;            // 寻宝后产生出的奖励物品3的类型

        /// <summary>
        /// Writes all three fields of slot 1 together; SetItem2 and SetItem3 do the same for their
        /// own slots.
        /// </summary>
        public void SetItem1(int ItemID, int ItemNum, short ItemType)
        {
            rewardItem1 = ItemID;
            rewardItemNum1 = ItemNum;
            rewardItemType1 = ItemType;
        }

        public void SetItem2(int ItemID, int ItemNum, short ItemType)
        {
            rewardItem2 = ItemID;
            rewardItemNum2 = ItemNum;
            rewardItemType2 = ItemType;
        }

        public void SetItem3(int ItemID, int ItemNum, short ItemType)
        {
            rewardItem3 = ItemID;
            rewardItemNum3 = ItemNum;
            rewardItemType3 = ItemType;
        }

        /// <summary>
        /// Returns the ID, count and type of the first slot whose ID and count both equal the
        /// claim; slots are tried in the order 1, 2, 3, so identical slots resolve to slot 1.
        /// </summary>
        public void CheckRewardData(int ItemID, int ItemNum, out int GiveItemID, out int GiveItemNum, out short GiveItemType)
        {
            // The type comes from the slot and not from the caller: a claim of ID 500 and count 2
            // that matches slot 2 returns slot 2's stored type. An unfilled slot holds 0 and 0, so
            // a claim of (0, 0) matches it and returns zeros.
            if (ItemID == rewardItem1 && ItemNum == rewardItemNum1)
            {
                GiveItemID = rewardItem1;
                GiveItemNum = rewardItemNum1;
                GiveItemType = rewardItemType1;
            }
            else if (ItemID == rewardItem2 && ItemNum == rewardItemNum2)
            {
                GiveItemID = rewardItem2;
                GiveItemNum = rewardItemNum2;
                GiveItemType = rewardItemType2;
            }
            else if (ItemID == rewardItem3 && ItemNum == rewardItemNum3)
            {
                GiveItemID = rewardItem3;
                GiveItemNum = rewardItemNum3;
                GiveItemType = rewardItemType3;
            }
            else
            {
                // No slot matched, for example the right ID with a wrong count; out parameters
                // must be assigned on every path, so all three become 0.
                GiveItemID = 0;
                GiveItemNum = 0;
                GiveItemType = 0;
            }
        }
    }
}

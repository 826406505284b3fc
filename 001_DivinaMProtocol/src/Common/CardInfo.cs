/*
 * Holds static card limits, a notify-type enum for card changes, a bag that keeps CardInfo records
 * in a list, and the CardInfo record itself. CardInfo stores one int field per equipment slot and
 * one per enhance type. Its accessor methods switch on a part or type value to reach the matching
 * field, so every slot and enhance lookup goes through these switches.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using System.Collections.Generic;

namespace DivinaMProtocol.Common
{
	public static class CardCommonData
	{
		public static readonly int UpgradeLimit = 8;		//卡片強化一次能吃幾張牌
		public static readonly int SellLimit = 10;			//賣卡一次能賣幾張牌
	}

    //负责发送那些服务器端在响应客户端前要额外发送的非响应通知消息
    [Serializable]
    public class NotifyCardInfo : NotifyInfo<Int64>
    {
        [JsonName("a")]
        [DefaultValue(0)]
        public Int64 CardUniqueID;

        /// <summary>
        /// Values after Add are implicit, so EXP is 2, SlotHead is 4, Delete is 14 and
        /// DefEnhanceExp is 17. Inserting a member mid-list shifts every later value, so new
        /// members belong at the end.
        /// </summary>
        public enum NotifyType : Int16
        {
            None = 0,
            Add = 1,
            EXP,
            Rare,
            SlotHead,
            SlotBody,
            SlotArm,
            SlotFeet,
            SlotRing,
            SlotWeapon,
            SlotAbility1,
            SlotAbility2,
            LeaderAbility1,
            LeaderAbility2,
            Delete,
			HPEnhanceExp,
			AtkEnhanceExp,
			DefEnhanceExp,
        };
    }

	[Serializable]
	public class CardBag
	{
		[JsonName("a")]
		public List<CardInfo> Cards = new List<CardInfo>();

		/// <summary>
		/// Appends the card without checking whether the bag already holds a card with the same
		/// m_iUniqueID.
		/// </summary>
		public void AddCard(CardInfo item)
		{
			Cards.Add(item);
		}
		
		/// <summary>
		/// Counts, by linear scan, the cards whose m_iCardID matches, so several copies of one card
		/// type each add 1. Returns 0 for an empty bag or when nothing matches.
		/// </summary>
		public int GetCardAmountFromBag(int cardID)
		{
			int nAmount = 0;
			foreach (CardInfo card in Cards)
			{
				if (card.m_iCardID == cardID)
				{
					nAmount += 1;
				}
			}
			return nAmount;
		}
		
	}

    [Serializable]
    public class CardInfo
    {
        /// <summary>
        /// JSON keys run from "a" to "r" in declaration order; a new field must take a letter not
        /// already used.
        /// </summary>
        [JsonName("a")]
        [DefaultValue(0L)]
        public Int64 m_iUniqueID;			//card flake
		[JsonName("b")]
		[DefaultValue(0)]
		public int m_iCardID;				//card type
		[JsonName("c")]
        [DefaultValue(0)]
        public int m_iEXP;					//card cumulatived exp
		[JsonName("d")]
        [DefaultValue(0)]
        public int m_iSlotHead;				//wore which head
		[JsonName("e")]
        [DefaultValue(0)]
        public int m_iSlotBody;				//wore which body
		[JsonName("f")]
        [DefaultValue(0)]
        public int m_iSlotArm;				//wore which arm
		[JsonName("g")]
        [DefaultValue(0)]
        public int m_iSlotFeet;				//wore which feet
		[JsonName("h")]
        [DefaultValue(0)]
        public int m_iSlotRing;				//wore which ring
		[JsonName("i")]
        [DefaultValue(0)]
        public int m_iSlotWeapon;			//wore which weapon
		[JsonName("j")]
        [DefaultValue(0)]
        public int m_iSlotAbility1;			//wore which ability1
		[JsonName("k")]
        [DefaultValue(0)]
        public int m_iSlotAbility2;			//wore which ability2
		[JsonName("l")]
        [DefaultValue(0)]
        public int m_iLeaderAbility1;		//wore which leader ability
		[JsonName("m")]
        [DefaultValue(0)]
        public int m_iLeaderAbility2;		//wore which leader ability
		[JsonName("n")]
        [DefaultValue((byte)0)]
        public byte m_iRare;				//0.一顆星 ...1.兩顆星...2.3顆星
		[JsonName("o")]
        [DefaultValue(0)]
        public int m_iHPEnhanceExp;			//各部位加成卡片經驗值
		[JsonName("p")]
        [DefaultValue(0)]
        public int m_iAtkEnhanceExp;
		[JsonName("q")]
        [DefaultValue(0)]
        public int m_iDefEnhanceExp;
		[JsonName("r")]
        [DefaultValue(0L)]
        public Int64 m_iCheerCardID;

		/// <summary>
		/// Casts the int to EquipmentPart.Identity and returns the matching slot field. Any value
		/// without a case returns 0, so a caller cannot tell it apart from a slot that holds 0. The
		/// leader ability fields have no case here.
		/// </summary>
		public int GetEquipmentByPart(int Part)
		{
			switch ((EquipmentPart.Identity)Part)
			{
			case EquipmentPart.Identity.HEAD		:
				return m_iSlotHead;
			case EquipmentPart.Identity.BODY		:
				return m_iSlotBody;
			case EquipmentPart.Identity.ARM			:
				return m_iSlotArm;
			case EquipmentPart.Identity.FEET		:
				return m_iSlotFeet;
			case EquipmentPart.Identity.RING		:
				return m_iSlotRing;
			case EquipmentPart.Identity.WEAPON		:
				return m_iSlotWeapon;
			case EquipmentPart.Identity.ABILITY1	:
				return m_iSlotAbility1;
			case EquipmentPart.Identity.ABILITY2	:
				return m_iSlotAbility2;
			}
			return 0;
		}

		/// <summary>
		/// Uses the same mapping as GetEquipmentByPart. A part value without a case changes nothing
		/// and raises no error. Both switches must stay in step when a part is added.
		/// </summary>
		public void SetEquipmentByPart(int equipmentID, int Part)
		{
			switch ((EquipmentPart.Identity)Part)
			{
			case EquipmentPart.Identity.HEAD		:
				m_iSlotHead = equipmentID;
				break;
			case EquipmentPart.Identity.BODY		:
				m_iSlotBody = equipmentID;
				break;
			case EquipmentPart.Identity.ARM			:
				m_iSlotArm = equipmentID;
				break;
			case EquipmentPart.Identity.FEET		:
				m_iSlotFeet = equipmentID;
				break;
			case EquipmentPart.Identity.RING		:
				m_iSlotRing = equipmentID;
				break;
			case EquipmentPart.Identity.WEAPON		:
				m_iSlotWeapon = equipmentID;
				break;
			case EquipmentPart.Identity.ABILITY1	:
				m_iSlotAbility1 = equipmentID;
				break;
			case EquipmentPart.Identity.ABILITY2	:
				m_iSlotAbility2 = equipmentID;
				break;
			}
		}

		/// <summary>
		/// Returns the enhance exp field for HP, ATK or DEF, and 0 for any other CardEnhanceType
		/// value.
		/// </summary>
		public int GetEnhanceExpByType(CardEnhanceType type)
		{
			switch (type)
			{
			case CardEnhanceType.HP		:
				return m_iHPEnhanceExp;
			case CardEnhanceType.ATK	:
				return m_iAtkEnhanceExp;
			case CardEnhanceType.DEF	:
				return m_iDefEnhanceExp;
			}
			return 0;
		}
    }
}

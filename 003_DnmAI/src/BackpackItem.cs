/*
 * Item objects built from rows of the ITEM_DATA table. BaseItem holds one row and exposes its
 * fields as read-only properties: stats, price, level and role conditions, and the skill ID.
 * BackpackItem adds one owned copy on top of that row. It carries the per-instance ItemInfo
 * (unique ID, stack count, update time) and a lock flag kept only in the object, and it raises
 * OnVariablesChanged when any of these really change. Both static factories look the row up by ID
 * and return null when no row exists.
 */
using UnityEngine;

using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Item;

using Galnevia.Common;
using System;
using JsonFx.Json;

#region --- 道具基本類 ---

/*------------------ 道具基本類 ------------------*/
public class BaseItem {
	
	protected ITEM_DATA itemBaseData;
	
	public BaseItem(ITEM_DATA itemData) {
		itemBaseData = itemData;
    }
    #region 道具基本資料
    public ITEM_DATA Data {
		get {
            return itemBaseData;
        }
	}

	public int ItemID {
		get {
            return itemBaseData.n_ID;
        }
	}
	
	public int NormalAttackSkillID {
		get {
            return itemBaseData.n_SKILL_ID;
        }
	}

    public ItemType Type {
            get {
                return (ItemType)itemBaseData.n_TYPE;
            }
        }
    #endregion
    #region 道具影響角色的裝備屬性
    /// <summary>
    /// Each virtual stat returns one row field. FinalAttack, FinalDefence and FinalHealthPoint read
    /// through these properties, so a subclass override also changes the Final values.
    /// </summary>
    public virtual int HealthPoint
        {
            get { return itemBaseData.n_MODIFY_HP; }
        }

        public virtual int Attack
        {
            get { return itemBaseData.n_MODIFY_ATK; }
        }

        public virtual int Defence
        {
            get { return itemBaseData.n_MODIFY_DEF; }
        }

        public virtual int HitRate
        {
            get { return itemBaseData.n_MODIFY_HITRATE; }
        }

        public virtual int CriticalRate
        {
            get { return itemBaseData.n_MODIFY_CRI; }
        }

        public virtual int CriticalDamage
        {
            get { return itemBaseData.n_MODIFY_CRI_PROPORTION; }
        }

        public virtual int ResistCritical
        {
            get { return itemBaseData.n_MODIFY_ANTICRTHIT; }
        }

        public virtual int Dodge
        {
            get { return itemBaseData.n_MODIFY_DODGE; }
        }

        public int Price
        {
            get { return itemBaseData.n_PRICE_BUY; }
        }

        /// <summary>
        /// 利用  ~ 進行 or 運算
        /// </summary>
        public int Role
        {
            get { return itemBaseData.n_CONDITION_ROLE; }
        }

        public int ConditionLv
        {
            get { return itemBaseData.n_CONDITION_LV; }
        }
		
		/// <summary>
		/// Reads the same field as HitRate, so the two always report one value.
		/// </summary>
		public int Accuracy {
			get { return itemBaseData.n_MODIFY_HITRATE; }
		}

        public int EquipEffect//武器屬性
        {
            get { return itemBaseData.n_EQUIP_EFFECT; }
        }
        #endregion
    #region 裝備額外屬性

    /// <summary>
    /// The type is masked with ItemType.EQUIPMENT and converted to its integer. Any nonzero result,
    /// meaning any shared bit, counts as equipment.
    /// </summary>
    public bool IsEquipment()
        {
            return Convert.ToBoolean(Type & ItemType.EQUIPMENT);
        }

		/// <summary>
		/// Not taken from the row: it stays 0 until a caller sets it.
		/// </summary>
		public short SellStack {
			get;
			set;
		}
        #endregion



        public int StrengthenItem {
            get { return itemBaseData.n_STRENGTHEN_ITEM; }
        }

        public int FinalAttack {
            get { return Attack; }
        }

        public int FinalDefence {
            get { return Defence; }
        }

        public int FinalHealthPoint {
            get { return HealthPoint; }
        }

	public static BaseItem CreateBaseItem (int itemID) {
		// The ID goes through FullToHalf before the lookup. A missing row yields null rather than
		// an item without data.
		itemID = ConstDataUtil.FullToHalf(itemID);
		var itemData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, itemID);
		if (itemData == null) {
			return null;
		}
		return new BaseItem(itemData);
	}
}

/*-------------- 角色背包內道具類 --------------*/
public class BackpackItem : BaseItem {

	/// <summary>
	/// Per-instance state of this owned copy; the base row holds only the shared definition.
	/// </summary>
	private ItemInfo itemSyncInfo;

	/// <summary>
	/// 是否被鎖定，會需手動進行更動
	/// </summary>
	private bool _lockItem;
	public BackpackItem (ItemInfo itemInfo, ITEM_DATA itemData)
		: base (itemData) {
		itemSyncInfo = itemInfo;
	}

	/// <summary>
	/// 會通知外部顯示層做道具數值更動(如角色能力值)
	/// 與事件(ItemChangedEvent)不同
	/// </summary>
	public event Action OnVariablesChanged;

	public long UniqueID {
		get { return itemSyncInfo.m_iUniqueID; }
	}

	public short StackNum {
		get { return itemSyncInfo.m_iStack; }
	}
	
	public int UpdateTime {
		get { return itemSyncInfo.m_iUpdateTime; }
	}

	/// <summary>
	/// Setting the count it already has returns early, so listeners hear only real changes.
	/// UpdateUpdateTime and UpdateLock work the same way.
	/// </summary>
	public void UpdateStackNum (short num) {
		if (itemSyncInfo.m_iStack == num)
			return;

		itemSyncInfo.m_iStack = num;
		if (OnVariablesChanged != null) {
			OnVariablesChanged();
		}
	}
	
	public void UpdateUpdateTime (int time) {
		if (itemSyncInfo.m_iUpdateTime == time)
			return;

		itemSyncInfo.m_iUpdateTime = time;
		if (OnVariablesChanged != null) {
			OnVariablesChanged();
		}
	}

	public bool IsLock {
		get { return _lockItem; }
	}

	/// <summary>
	/// The lock is kept only in this object, not in itemSyncInfo.
	/// </summary>
	public void UpdateLock (bool value) {
		if (_lockItem == value)
			return;

		_lockItem = value;
		if (OnVariablesChanged != null) {
			OnVariablesChanged();
		}
	}
	
	/// <summary>
	/// IDs of zero or below return null before any lookup, e.g. CreateNewItem(0, 5). Otherwise the
	/// converted ID and nNum fill a new ItemInfo, and a missing row also gives null.
	/// </summary>
	public static BackpackItem CreateNewItem (int nItemID, short nNum) {
		if (nItemID <= 0)
			return null;

		var itemInfo = new ItemInfo ();
		itemInfo.m_iItemID = ConstDataUtil.FullToHalf(nItemID);
		itemInfo.m_iStack = nNum;

		var itemData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, itemInfo.m_iItemID);
		if (itemData == null) {
			return null;
		}
		var result = new BackpackItem (itemInfo, itemData);
		return result;
	}
}
#endregion

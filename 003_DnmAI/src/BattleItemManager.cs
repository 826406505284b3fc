/*
 * Holds up to three usable items for a battle and gates their use through one shared cooldown
 * module. Startup clears every cooldown and empties the list, so items must be added with AddItem
 * after Startup. Slots are addressed by list index, in the order AddItem succeeded. UseItem checks
 * the remaining amount and the item's cooldown ID, asks the item to act on a target, then restarts
 * that cooldown, so items sharing a cooldown ID share one timer.
 */
using System.Collections.Generic;
using DivinaMProtocol;

/// <summary>
/// 戰鬥中使用的道具管理員
/// </summary>
public class BattleItemManager : ModuleBase<BattleItemManager>
{
    /// <summary>
    /// 最大道具數量
    /// </summary>
    private const int MAX_ITEM_COUNT = 3;

    /// <summary>
    /// 道具CD計時器
    /// </summary>
    private CCDModule itemCooldownData;

    /// <summary>
    /// 戰鬥道具列表
    /// </summary>
    private List<BattleUsableItem> battleItemList;

    /// <summary>
    /// 建構子
    /// </summary>
    public BattleItemManager()
    {
        // One cooldown module serves all slots, keyed by each item's CooldownID rather than by
        // slot index.
        this.itemCooldownData = new CCDModule();
        this.battleItemList = new List<BattleUsableItem>();
    }

    /// <summary>
    /// 與伺服器同步資料
    /// </summary>
    public override void UpdateSyncData(GameServerRes res)
    {
    }

    #region 初始不需以下兩個數值

    /// <summary>
    /// 初始化階段
    /// </summary>
    public override void Initialize()
    {
    }

    /// <summary>
    /// 啟動階段
    /// </summary>
    public override void Startup()
    {
        ClearAllCooldown();
        RemoveAllItem();
    }

    #endregion

    /// <summary>
    /// 清除所有冷卻時間
    /// </summary>
    public void ClearAllCooldown()
    {
        this.itemCooldownData.RemoveAllCD();
    }

    /// <summary>
    /// 移除所有的道具
    /// </summary>
    public void RemoveAllItem()
    {
        this.battleItemList.Clear();
    }

    /// <summary>
    /// 加入道具
    /// </summary>
    /// <param name="fullID">全型ID</param>
    /// <returns>加入是否成功</returns>
    public bool AddItem(int fullID)
    {   
        // A fourth call returns false and leaves the list unchanged; within this class the only
        // way to free slots is RemoveAllItem.
        if (this.battleItemList.Count < MAX_ITEM_COUNT)
        {
            this.battleItemList.Add(new BattleUsableItem(fullID));
            return true;
        }

        return false;
    }

    /// <summary>
    /// 取得物品技能 ID
    /// </summary>
    public int GetSkillID(int nIdx)
    {
        // An invalid index, a null slot and a missing skill row all give 0, so callers cannot tell
        // these apart from a skill whose n_ID is 0.
        if( nIdx < 0 )
        {
            return 0;
        }

        if( nIdx >= battleItemList.Count)
        {
            return 0;
        }

        if( null == battleItemList[nIdx] )
        {
            return 0;
        }

        if( null == battleItemList[nIdx].SkillData )
        {
            return 0;
        }

        return battleItemList[nIdx].SkillData.n_ID;
    }

    /// <summary>
    /// 施放道具
    /// </summary>
    /// <param name="index">道具索引</param>
    public float UseItem(int index, long targetActorID)
    {
        // Returns 0 for a bad index or null slot, -1 when the item exists but has no uses left, is
        // cooling down or fails to act, and otherwise the remaining cooldown time just after the
        // restart.
        if (index < 0)
        {
            return 0;
        }

        if (index >= this.battleItemList.Count )
        {
            return 0;
        }

        if (this.battleItemList[index] != null)
        {
            // Short-circuit order matters here: Use runs only after the amount and cooldown checks
            // pass, because a successful Use takes one from Amount.
            int cooldownID = this.battleItemList[index].CooldownID;

            // 冷卻時間中不可使用
            if (this.battleItemList[index].Amount > 0 &&
                !this.itemCooldownData.IsCDing(cooldownID) &&
                this.battleItemList[index].Use(targetActorID))
            {
                // AddCD registers the ID and ReStart starts its timer, in that order, before the
                // remaining time is read for the caller.
                this.itemCooldownData.AddCD(cooldownID);
                this.itemCooldownData.ReStart(cooldownID);

                return this.itemCooldownData.GetRemainingTime(cooldownID);
            }
            else
            {
                return -1;
            }
        }

        return 0;
    }

    /// <summary>
    /// 重置所有道具可使用次數
    /// </summary>
    public void ResetItemAmount()
    {
        // Restores each slot to its table TotalAmount; running cooldowns are left as they are.
        for (int i = 0; i < this.battleItemList.Count; i++) {
            this.battleItemList[i].Reset();
        }
    }

    /// <summary>
    /// 移除道具冷卻時間
    /// </summary>
    /// <param name="index">道具索引</param>
    public void RemoveItemCD(int index)
    {
        if (index < 0)
        {
            return;
        }

        if (this.battleItemList.Count > index &&
            this.battleItemList[index] != null)
        {
            int cooldownID = this.battleItemList[index].CooldownID;

            // Removes the timer for the whole cooldown ID, so any other slot sharing that ID is
            // freed as well.
            this.itemCooldownData.DelCD(cooldownID);
        }
    }

    /// <summary>
    /// 取得道具剩餘數量
    /// </summary>
    /// <param name="index">道具索引</param>
    /// <returns>數量</returns>
    public int GetItemAmount(int index)
    {
        if (index < 0)
        {
            return 0;
        }

        if (this.battleItemList.Count > index &&
            this.battleItemList[index] != null)
        {
            return this.battleItemList[index].Amount;
        }

        return 0;
    }

	/// <summary>
	/// 設定物品剩餘使用次數
	/// </summary>
	public void SetItemAmount( int nIdx, int nNum )
	{
		if( nIdx < 0 )
		{
            return;
		}

		if( nIdx >= battleItemList.Count )
		{
            return;
		}

		if( null == battleItemList[nIdx] )
		{
            return;
		}

		// Negative counts become 0 and counts above the fight module's m_nItemUseNumMax are cut to
		// it; with a max of 5, SetItemAmount(0, 9) stores 5.
		if( nNum < 0 )
		{
			nNum = 0;

		}

		if( nNum > Singleton<DnmFightModule>.Instance.m_nItemUseNumMax )
		{
			nNum = Singleton<DnmFightModule>.Instance.m_nItemUseNumMax;

		}

		battleItemList[nIdx].Amount = nNum;

	}

}

/*
 * Models one stage, the leaf of the map hierarchy, whose Lock, Avaiable or Clear state is derived
 * from the player's level and progress values. UpdateState computes the new state and ChangeState
 * stores it, raising StateChangeEvent only when the state really changes. CalculateCost finds the
 * owning scene and its area through WorldModule and applies area bonuses plus a VIP reduction to
 * the row's base cost. A new stage starts locked and unvisited with a played count of zero.
 */
using System;

/// <summary>
/// 關卡
/// </summary>
public class StageItem : ILocationData
{
    /// <summary>
    /// Raised with the new state only when ChangeState receives a state different from the current
    /// one.
    /// </summary>
    public event Action<StageState> StateChangeEvent;

    private STAGE data;
    private int playedCount;    //當日挑戰次數
    private StageType stageType;    //普通 or 精英
    private StageState state;   //Lock, Avaiable, Clear
    private bool isVisited;
    private int sceneID;

    public StageItem(STAGE data, int sceneID)
    {
        this.data = data;
        this.sceneID = sceneID;
        this.stageType = (StageType)data.n_TYPE;
        this.state = StageState.Lock;
    }

    public int SceneID
    {
        get { return sceneID; }
    }

    public bool IsClear
    {
        get
        {
            return state == StageState.Clear;
        }
    }

    public bool IsAvaiable
    {
        get
        {
            return state != StageState.Lock;
        }
    }

    public bool IsVisited
    {
        get
        {
            return isVisited;
        }
        set
        {
            isVisited = value;
        }
    }

    public StageState State
    {
        get
        {
            return state;
        }
    }

    public int LocationID
    {
        get
        {
            return data.n_ID;
        }
    }

    public int ConditionID
    {
        get
        {
            return data.n_CONDITION_ID;
        }
    }

    public bool IsNew
    {
        get
        {
            return state == StageState.Avaiable;
        }
    }

    public int Cost
    {
        get
        {
            return data.n_COST;
        }
    }

    public int CalculateCost()
    {
        SceneItem scene = ModuleBase<WorldModule>.Instance.FindSceneByID(sceneID);

        // Without a scene found for sceneID, the base cost is returned with no discount.
        if (scene == null)
        {
            return Cost;
        }

        var bonusA = ModuleBase<BonusModule>.Instance.GetAreaBonus(scene.AreaID);

        int discount = 0;
        if (bonusA != null)
        {
            foreach (DivinaMProtocol.Common.BonusAreaData bonus in bonusA)
            {
                // Only bonus entries of type 3 add to the discount; entries of other types are
                // ignored here.
                if (bonus.m_iBonusType == 3)
                {
                    discount += bonus.m_iBonusValue;
                }
            }
        }

        // The VIP reduction is added only when the area bonuses already give a non-zero discount;
        // otherwise the base cost is returned untouched.
        if (discount == 0)
        {
            return Cost;
        }

        discount += ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(DivinaMProtocol.VIPFunction.APDecrease);

        // The discount is a percentage taken off and floored: base cost 10 with bonuses of 20 and
        // VIP 10 gives floor(10 * 70 / 100) = 7. The clamp keeps the cost at least 1, even when
        // the discount reaches 100 or more.
        int cost = UnityEngine.Mathf.FloorToInt(Cost * (100f - discount) / 100f);
        if (cost < 1)
        {
            cost = 1;
        }
        return cost;
    }

    public StageType Type
    {
        get
        {
            return stageType;
        }
    }

    public int LevelLimit
    {
        get
        {
            return data.n_LEVEL;
        }
    }

    public int PlayedCount
    {
        get
        {
            return playedCount;
        }
    }

    public STAGE Data
    {
        get { return data; }
    }

    public void UpdateState(int playerLevel, int progress, int progressElite)
    {
        // Locked is the default: a player below LevelLimit, or a stage of a type other than Normal
        // or Elite, stays locked whatever the progress.
        var newState = StageState.Lock;

        if (playerLevel >= LevelLimit)
        {
            if (Type == StageType.Normal)
            {
                // Progress is compared against stage IDs, progress for normal stages and
                // progressElite for elite ones. At or past this stage's ID means cleared, and at
                // or past the condition ID, or a condition of 0, means available. With ID 1005 and
                // condition 1004, progress 1004 gives Avaiable and progress 1005 gives Clear.
                if (progress >= LocationID)
                {
                    newState = StageState.Clear;
                }
                else if (data.n_CONDITION_ID == 0 || progress >= data.n_CONDITION_ID)
                {
                    newState = StageState.Avaiable;
                }
            }
            else if (Type == StageType.Elite)
            {
                if (progressElite >= LocationID)
                {
                    newState = StageState.Clear;
                }
                else if (data.n_CONDITION_ID == 0 || progressElite >= data.n_CONDITION_ID)
                {
                    newState = StageState.Avaiable;
                }
            }
        }

        ChangeState(newState);
    }

    public void ChangeState(StageState state)
    {
        // Returning early on an equal state keeps listeners from getting repeat events when
        // UpdateState runs again with the same inputs.
        if (this.state == state)
        {
            return;
        }

        this.state = state;

        if (StateChangeEvent != null)
        {
            StateChangeEvent(this.state);
        }
    }

    public void UpdatePlayedCount(int count)
    {
        // Replaces the stored count rather than adding to it.
        this.playedCount = count;
    }

    public static StageItem Create(int id, int sceneID)
    {
        // HalfToFull converts the ID before the table lookup, and a missing row gives null.
        STAGE data = ConstDataUtil.GetRowData<STAGE>(ConstDataUtil.HalfToFull(id, 9));
        if (data == null)
        {
            return null;
        }

        return Create(data, sceneID);
    }

    public static StageItem Create(STAGE data, int sceneID)
    {
        return new StageItem(data, sceneID);
    }
}

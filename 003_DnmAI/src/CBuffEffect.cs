/*
 * Tracks one buff that a source actor places on a target, and undoes its stat changes when it
 * ends. The constructor builds a countdown timer from the skill's duration and empty effect
 * tables. AddKeepEff and AddOnceEff then fill those tables, and persistent entries with the same
 * effect id are summed. DelEff finds the target's AI state machine and creature, reverses each
 * stored persistent effect on the creature's added data, and refreshes behaviour values such as
 * move speed, the life bar and stun state. It then removes the skill's continuous FX and empties
 * the persistent table.
 */
using System;
using System.Collections.Generic;
using Creature;
using UnityEngine;
using DnmAI;

public class CBuffEffect
{
    public long m_nSeqID;
    /// <summary>
    /// Counts down from the skill's n_DURATION, and its time-out and time-end callbacks point at
    /// OnTimeOut and OnTimeEnd.
    /// </summary>
    public CCountDownTimer m_Timer;
    public BuffType m_Type;
    public int m_nStackType; //消除的類型，如果相同則取代不同則取消舊的
    public long m_SourceID; //Buffer
    public long m_TargetID; //被Buff
    public long m_TrgActorID; //觸發人

    public SKILL_DATA m_SkillData;

    public int m_nHitFxIdx;
    public bool m_bHit;
    public bool m_bCritical;
    public int m_nPlayerNum;
    public int m_nExtend;

    /// <summary>
    /// Holds every n_VALUE passed to AddKeepEff with effect id 22, repeats included, in arrival
    /// order; DelEff passes each one to DelResist.
    /// </summary>
    public List<int> m_vResistStack;
    public List<long> m_vDelNotifyID; //當死亡時要通知刪除這些人的 BUFF

    /// <summary>
    /// Persistent effects keyed by effect id; a repeated id adds its values into the first stored
    /// instance instead of creating a new entry.
    /// </summary>
    public Dictionary<int, EffKeep> m_dicKeepEff;
    /// <summary>
    /// One-shot effects keyed by n_EFFECT_DIRECT; a repeated id replaces the stored entry.
    /// </summary>
    public Dictionary<int, EffDirect> m_dicOnceEff;
    /// <summary>
    /// Trigger entries built from keep id 24 and keyed by that entry's n_VALUE, so each value is
    /// stored at most once.
    /// </summary>
    public Dictionary<int, EffTrigger> m_dicTrgEff;

    public CBuffEffect(long nSeqID, long nActorID, long nTargetID, SKILL_DATA SkillData)
    {
        // With null skill data, construction stops here and leaves the timer, the list and the
        // dictionaries null and the IDs at zero.
        if (SkillData == null)
            return;

        m_nSeqID = nSeqID;
        m_SourceID = nActorID;
        m_TargetID = nTargetID;
        m_TrgActorID = 0;

        m_SkillData = SkillData;
        m_Timer = new CCountDownTimer(SkillData.n_DURATION);
        m_Type = BuffType.eNone;
        m_Timer.OnTimeOut = new CCountDownTimer.CallTimeOut(OnTimeOut);
        m_Timer.OnTimeEnd = new CCountDownTimer.CallTimeEnd(OnTimeEnd);

        m_vResistStack = new List<int>();

        m_dicKeepEff = new Dictionary<int, EffKeep>();
        m_dicOnceEff = new Dictionary<int, EffDirect>();
        m_dicTrgEff = new Dictionary<int, EffTrigger>();

        m_nPlayerNum = 1;
        m_nExtend = 100;
    }
    /// <summary>
    /// Registered as the timer's time-out callback; it only reads the current time and changes no
    /// buff state.
    /// </summary>
    public void OnTimeOut()
    {
        DateTime nTime = DateTime.Now;
    }
    /// <summary>
    /// Registered as the timer's time-end callback; like OnTimeOut, it only reads the current time.
    /// </summary>
    public void OnTimeEnd()
    {
        DateTime nTime = DateTime.Now;
    }
    /// <summary>
    /// 增加常態效果
    /// </summary>
    /// <param name="EffKeepData"></param>
    public void AddKeepEff(EffKeep EffKeepData)
    {
        if (EffKeepData == null)
            return;

        int nEffKeepID = EffKeepData.n_EFFECT_KEEP;
        if (nEffKeepID <= 0)           //沒有內容可以跳過了
            return;

        //特殊設定
        if (nEffKeepID == 24)
        {    //修正用來判斷施展後誦知常態 ID的方式
            if (m_dicTrgEff.ContainsKey(EffKeepData.n_VALUE) == true)      //重複需跳過
                return;

            // Only the effect id and the value are copied, and this entry never reaches the
            // persistent table, so DelEff does not reverse it.
            EffTrigger EffData = new EffTrigger()
            {
                n_EFFECT_KEEP = nEffKeepID,
                n_VALUE = EffKeepData.n_VALUE,
            };

            m_dicTrgEff.Add(EffKeepData.n_VALUE, EffData);
            return;
        }

        //抗性需要記錄一下取銷減全域時使用
        if (nEffKeepID == 22)
        {
            // The value is recorded before the duplicate check below, so a second id-22 entry
            // still lands in this list although its value is not summed. For example, adding
            // values 3 then 5 leaves the list as [3, 5] and the table entry at 3.
            m_vResistStack.Add(EffKeepData.n_VALUE);
        }

        //固定效果要抓當前的值
        bool bKeep = m_dicKeepEff.ContainsKey(nEffKeepID);
        // A stored entry for this id means the buff already carries this effect, so the new values
        // are merged into that entry.
        if (bKeep == true)
        {
            if (m_dicKeepEff[nEffKeepID] == null)
            {   //如果找到沒資料表示有問題，直接取代
                m_dicKeepEff.Add(nEffKeepID, EffKeepData);
                return;
            }

            if (nEffKeepID == 22)
            {    //抗性不累加
                return;
            }

            // Summing changes the first EffKeep object passed in for this id. For example, f_VALUE
            // 5 then 3 leaves 8 there, and DelEff later removes all 8 in one step.
            m_dicKeepEff[nEffKeepID].f_VALUE += EffKeepData.f_VALUE;
            m_dicKeepEff[nEffKeepID].n_VALUE += EffKeepData.n_VALUE;
            return;
        }

        // On the first occurrence, the caller's own object is stored rather than a copy.
        m_dicKeepEff.Add(nEffKeepID, EffKeepData);
    }
    /// <summary>
    /// 增加觸發效果
    /// </summary>
    /// <param name="EffKeepData"></param>
    public void AddTrgEff(EffTrigger EffKeepData)
    {
    }
    /// <summary>
    /// 增加一次性效果的處理
    /// </summary>
    /// <param name="EffData"></param>
    public void AddOnceEff(EffDirect EffData)
    {
        if (EffData == null)
            return;

        int nEffOnceID = EffData.n_EFFECT_DIRECT;

        //設定好冷卻時間
        EffData.m_InterValTimer.m_fSecTotal = EffData.n_INTERVAL_EOT;
        EffData.m_InterValTimer.Reset();

        bool bOnce = m_dicOnceEff.ContainsKey(nEffOnceID);
        if (bOnce == true)
        {
            if (m_dicOnceEff[nEffOnceID] == null)
            {   //如果找到沒資料表示有問題，直接取代
                m_dicOnceEff.Add(nEffOnceID, EffData);
                return;
            }

            // The latest entry wins, and the earlier entry and its interval timer are dropped,
            // unlike persistent effects, which are summed.
            m_dicOnceEff[nEffOnceID] = EffData;
            return;
        }

        m_dicOnceEff.Add(nEffOnceID, EffData);
    }
    /// <summary>
    /// 刪除Buff效果
    /// </summary>
    public void DelEff()
    {
        // The method needs the target's AI machine and creature. If either is missing it returns
        // before touching the tables, so all stored effects remain.
        DnmAIStateMachine pAIMC = Singleton<DnmAIModule>.Instance.GetAIMachine(m_TargetID);
        if (pAIMC == null)
            return;

        CCreature pCreature = pAIMC.MyCreature;
        if (pCreature == null)
            return;

        // Each persistent entry is undone by subtracting the summed amount it added; the switch
        // picks which stored value and which slot of m_AddData to use.
        foreach (KeyValuePair<int, EffKeep> Keep in m_dicKeepEff)
        {
            if (Keep.Value == null)
                continue;

            EffKeep Data = Keep.Value;

            int nKey = Keep.Key;
            int nVal = Data.n_VALUE;
            float fVal = Data.f_VALUE;

            switch (nKey)
            {
                case (int)EFFECT_KEEP.ADD_ATK:
                case (int)EFFECT_KEEP.ADD_DEF:
                case (int)EFFECT_KEEP.ADD_STR:
                case (int)EFFECT_KEEP.ADD_CRITICAL:
                case (int)EFFECT_KEEP.ADD_EVADE:
                case (int)EFFECT_KEEP.ADD_HIT:
                case (int)EFFECT_KEEP.ADD_PARRY:
                    {
                        // These stats are stored as integers but reversed with the float value
                        // truncated; for example, an f_VALUE of 12.7 takes 12 off.
                        int value = pCreature.m_AddData.GetInt(nKey);
                        value -= (int)(fVal);
                        pCreature.m_AddData.SetInt(nKey, value);
                    }
                    break;
                case (int)EFFECT_KEEP.SET_FIXED_FAINLIVING:
                    // The slot is set straight to zero rather than decremented, so any stacked
                    // amount is cleared at once.
                    pCreature.m_AddData.SetInt(nKey, 0); //改為多一個永久效果的回復清法術 / 體力 BUFF
                    break;
                case (int)EFFECT_KEEP.ADD_HP:
                case (int)EFFECT_KEEP.ADD_MaxHP:
                case (int)EFFECT_KEEP.ADD_MaxMp:
                    {   //-------------------------------------
                        // The keep id is mapped to the matching ADD_DATA_TYPE slot, and the
                        // integer n_VALUE is subtracted from that slot.
                        int type = 0;
                        if (nKey == (int)EFFECT_KEEP.ADD_MaxHP)
                        {
                            type = (int)ADD_DATA_TYPE.ADD_MAXHP;
                        }
                        else if (nKey == (int)EFFECT_KEEP.ADD_MaxMp)
                        {
                            type = (int)ADD_DATA_TYPE.ADD_MAXMP;
                        }
                        else if (nKey == (int)EFFECT_KEEP.ADD_HP)
                        {
                            type = (int)ADD_DATA_TYPE.ADD_HP;
                        }

                        int value = pCreature.m_AddData.GetInt(type);
                        value -= nVal;
                        pCreature.m_AddData.SetInt(type, value);

                        // Only the current-HP case clamps HP down to MaxHP and then redraws the
                        // life bar when a behaviour exists.
                        if (type == (int)ADD_DATA_TYPE.ADD_HP)
                        {
                            if (pCreature.MaxHP < pCreature.HP)
                            {
                                pCreature.HP = pCreature.MaxHP;
                            }

                            if (pAIMC.m_Behaviour != null)
                            {
                                pAIMC.m_Behaviour.UpdateLifeBar();
                            }
                        }
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_BLOCK:
                    {
                        // Block is reversed with the integer n_VALUE, not the float.
                        int value = pCreature.m_AddData.GetInt(nKey);
                        value -= nVal;
                        pCreature.m_AddData.SetInt(nKey, value);
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_ATK_RATE:
                case (int)EFFECT_KEEP.ADD_HEAL_RATE:
                    {   //推法術攻擊力 推法術攻擊加成
                        int nType = 15;
                        // The mask used below is the constant 15 rather than the stored n_VALUE,
                        // so the stored integer plays no part in this case.
                        nVal = nType;
                        foreach (int type in Enum.GetValues(typeof(ROLE_TYPE)))
                        {
                            if (type == nType)  //如果包括了全部類型則直接算一次即可
                            {
                                continue;
                            }

                            // A role type is reversed when it shares a bit with the mask. For
                            // example, mask 15 matches a type value of 4 (15 & 4 = 4), while a
                            // type equal to 15 itself was skipped above.
                            int nUseType = nVal & type;
                            if (nUseType <= 0) //判斷是不是有這層位置有效
                            {
                                continue;
                            }

                            // fVal is subtracted from each matching role's own float slot, so the
                            // reversal happens once per matching role.
                            float value = pCreature.m_AddData.GetFloat(nKey, type);
                            value += fVal * -1.0f;
                            pCreature.m_AddData.SetFloat(nKey, value, type);
                        }
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_EXP_RATE:
                    {   //觸發獲得經驗倍率 - 是一次性
                        // This uses the same per-role reversal as the rate case above, but the
                        // mask is the stored n_VALUE; 15 here is only the combined value to skip.
                        int nType = 15;
                        foreach (int type in Enum.GetValues(typeof(ROLE_TYPE)))
                        {
                            if (type == nType)  //如果包括了全部類型則直接算一次即可
                            {
                                continue;
                            }

                            int nUseType = nVal & type;
                            if (nUseType <= 0) //判斷是不是有這層位置有效
                            {
                                continue;
                            }

                            float value = pCreature.m_AddData.GetFloat(nKey, type);
                            value += fVal * -1.0f;
                            pCreature.m_AddData.SetFloat(nKey, value, type);
                        }
                    }
                    break;
                case (int)EFFECT_KEEP.DEC_DMG_RATE:
                    {
                        // Every MAGIC_AREA value that shares a bit with n_VALUE has fVal
                        // subtracted; unlike the role loops, no combined value is skipped.
                        foreach (int type in Enum.GetValues(typeof(MAGIC_AREA)))
                        {   //法術的部份
                            int nUseType = nVal & type;
                            if (nUseType <= 0) //判斷是不是有這層位置有效
                            {
                                continue;
                            }

                            float value = pCreature.m_AddData.GetFloat(nKey, type);
                            value += fVal * -1.0f;
                            pCreature.m_AddData.SetFloat(nKey, value, type);
                        }
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_DMG_RATE:
                    {
                        // This is the same masked per-area reversal as DEC_DMG_RATE, applied to
                        // this effect's own slots.
                        foreach (int type in Enum.GetValues(typeof(MAGIC_AREA)))
                        {   //法術的部份
                            int nUseType = nVal & type;
                            if (nUseType <= 0) //判斷是不是有這層位置有效
                            {
                                continue;
                            }

                            float value = pCreature.m_AddData.GetFloat(nKey, type);
                            value += fVal * -1.0f;
                            pCreature.m_AddData.SetFloat(nKey, value, type);
                        }
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_MOVE:
                    {
                        // The integer value is a percentage scaled by 0.01 for move speed; for
                        // example, an n_VALUE of 20 removes 0.2.
                        float fSpeed = nVal * 0.01f;
                        float vSpeed = pCreature.m_AddData.GetFloat(nKey, 0);
                        vSpeed -= fSpeed;
                        pCreature.m_AddData.f_SPEED = vSpeed;

                        // The effective speed is read back after the write and floored at 0 before
                        // it reaches the behaviour.
                        float speed = pCreature.GetEffFloatValue(nKey, 0);
                        if (speed < 0)
                            speed = 0;

                        if (pAIMC.m_Behaviour != null)
                        {
                            pAIMC.m_Behaviour.moveSpeed = speed;
                        }
                        //一般速度與攻速統一乘 0.01在使用
                        float fAtk = pCreature.m_AddData.GetFloat((int)EFFECT_KEEP.ADD_ACT_SPEED, 0);
                        // Action speed is reversed with the unscaled float value, so one keep
                        // entry carries both speeds: n_VALUE for movement and f_VALUE for actions.
                        fAtk -= fVal;
                        pCreature.m_AddData.f_ACT_SPEED = fAtk;

                        float fatk = pCreature.GetEffFloatValue((int)EFFECT_KEEP.ADD_ACT_SPEED, 0);
                        if (fatk <= 0)
                            fatk = 0;

                        if (pAIMC.m_Behaviour != null)
                        {
                            pAIMC.m_Behaviour.SetAllActSpeed(fatk);
                        }
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_TRI_WEAKNESS:
                    {   //削弱
                        pCreature.m_Attribute.m_bWeakBuff = false;

                        if (pAIMC.m_Behaviour != null)
                            pAIMC.m_Behaviour.ColliderH -= 10.0f;
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_TRI_SILENCE:
                    {   //沉默
                        pCreature.m_Attribute.m_nSilence = 0;
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_TRI_DIZZY:
                    {   //昏迷
                        // After the stun flag is cleared, a Stop command goes to the behaviour if
                        // there is one. The machine is switched to e_STATE_FIND even when there is
                        // no behaviour.
                        pCreature.m_Attribute.m_bDizzy = false;
                        if (pAIMC.m_Behaviour != null)
                        {
                            ActorAICommand Cmd = new ActorAICommand();
                            Cmd.commandType = ActorCommandType.Stop;
                            pAIMC.m_Behaviour.DoCmd(Cmd);
                        }

                        //2017/03/16 - 解決昏迷Buff光效消失後會讓人物消失的問題
                        pAIMC.SwitchState(DnmAISTATE.e_STATE_FIND);
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_DEF_SIZE:
                    {   //變身
                        if (pAIMC.m_ActorObj == null)
                            break;

                        // Scales the actor object back to the base model rate over 1.0 second on
                        // all three axes; this is skipped when there is no actor object.
                        float fRate = pCreature.m_BaseData.f_MODEL_RATE;
                        TweenScale cTween = TweenScale.Begin(pAIMC.m_ActorObj, 1.0f, new Vector3(fRate, fRate, fRate));
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_DIE_BROADCAST:
                    {   //當死亡時呼叫刪除其它人身上的 BUFF
                        // Only a positive value turns on the broadcast.
                        if (nVal <= 0)
                            break;

                        if (m_vDelNotifyID == null)
                            break;

                        for (int i = 0; i < m_vDelNotifyID.Count; ++i)
                        {
                            long nID = m_vDelNotifyID[i];

                            DnmAIStateMachine pMC = Singleton<DnmAIModule>.Instance.GetAIMachine(nID);
                            if (pMC == null)
                                continue;

                            // Each listed actor that still has an AI machine is switched to its
                            // end state, and IDs with no machine are skipped.
                            pMC.SwitchState(DnmAISTATE.e_STATE_END);
                        }
                        // Setting the list to null means the broadcast runs at most once for this
                        // buff.
                        m_vDelNotifyID = null;
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_RES_RATE:
                    {
                        // Hands every resist value that AddKeepEff recorded for id 22 to the buff
                        // set, one call per recorded value, repeats included.
                        if (pCreature.m_BuffSet != null && m_vResistStack != null)
                        {
                            for (int i = 0; i < m_vResistStack.Count; ++i)
                            {
                                pCreature.m_BuffSet.DelResist(m_vResistStack[i]);
                            }
                        }
                    }
                    break;
                case (int)EFFECT_KEEP.ADD_MISS_TIMES:
                    {
                        if( pCreature.m_BuffSet != null)
                            pCreature.m_BuffSet.m_nMissAtkTimes = 0;
                    }
                    break;
                default:
                    break;
            }
        }

        //移除特效
        if (pAIMC.m_Behaviour != null && m_SkillData != null)
        {
            // The continuous FX for the skill's n_FX is removed only when both a behaviour and
            // skill data exist.
            pAIMC.m_Behaviour.RemoveFx(m_SkillData.n_FX, FxType.FxContinuous);
        }

        // Only the persistent table is emptied; the one-shot table, the trigger table and the
        // resist list keep their entries.
        m_dicKeepEff.Clear();
    }
    public void ShowBuffEffectData()
    {
        // Writes four identifying fields to the Unity console as green rich text, one line each.
        Debug.Log("<color=green>m_nSenqID=" + m_nSeqID.ToString() + "</color>");
        Debug.Log("<color=green>m_nStackType=" + m_nStackType.ToString() + "</color>");
        Debug.Log("<color=green>m_SourceID=" + m_SourceID.ToString() + "</color>");
        Debug.Log("<color=green>m_TargetID=" + m_TargetID.ToString() + "</color>");
    }
}

/*
 * Applies skills to creatures and tracks the buffs each creature holds. Add asks
 * CheckSkillCondition for targets, rolls hits, and creates a CBuffEffect for each target, with an
 * id from the shared static counter. It stores that buff in the target's own module and runs
 * DoEffect, which reads the skill's direct, over-time and buff table rows and hands each entry to
 * OnceEffect for instant results or KeepEffect for lasting state. TimerProcess ticks buff timers,
 * replays interval entries and removes expired buffs through DelEffect. A resist list blocks both
 * effect paths, while m_TrgActorID and m_nTrgActSkillId carry state between a triggered skill and
 * the cast it launches.
 */
using System;
using System.Collections.Generic;
using Galnevia.Common;
using UnityEngine;

/// <summary>
/// 技能/Buffer模組
/// </summary>
public class CBuffModule
{
    /// <summary>
    /// 效果量(數值為主的效果)
    /// </summary>
    public const int m_EffDirNum = 2;
    /// <summary>
    /// 持續(狀態為主的效果)
    /// </summary>
    public const int m_EffKeepNum = 5;


    /// <summary>
    /// 身上的Buff 字典
    /// </summary>
    public Dictionary<long, CBuffEffect> m_dicBuff;


    /// <summary>
    /// 備份佇列(table)
    /// </summary>
	protected Dictionary<long, CBuffEffect> m_dicBackup;

    /// <summary>
    /// 要移除Buff 索引要
    /// </summary>
    protected List<long> m_listBuffSeq;
    /// <summary>
    /// 有效的Buff list
    /// </summary>
    protected List<CBuffEffect> m_listEff;
    /// <summary>
    /// 免疫技能列表
    /// </summary>
    protected List<int> m_listResist;

    /// <summary>
    /// 被攻擊 miss 的次數
    /// </summary>
    public int m_nMissAtkTimes;
    
    /// <summary>
    /// 施放技能
    /// </summary>
    public int m_nTrgActSkillId;

    /// <summary>
    /// 技能滿足條件的另一方 ActorID
    /// </summary>
    public long m_TrgActorID;
    
    /// <summary>
    /// Only allocates the collections. m_dicBuff maps sequence id to active buff, m_listBuffSeq and
    /// m_listEff are scratch lists that TimerProcess fills and empties within one call, and
    /// m_listResist holds the eigen values this creature resists.
    /// </summary>
    public CBuffModule()
    {
        m_dicBuff = new Dictionary<long, CBuffEffect>();
        m_dicBackup = new Dictionary<long, CBuffEffect>();
        m_listBuffSeq = new List<long>();
        m_listEff = new List<CBuffEffect>();
        m_listResist = new List<int>();

    }
    /// <summary>
    /// Static, so one counter is shared by every CBuffModule instance. Add increments it before
    /// using it, so ids start at 1 and are unique across all creatures; that is why Get treats ids
    /// of 0 or below as absent.
    /// </summary>
    public static long m_BuffSeqID = 0;

    /// <summary>
    /// 技能加成
    /// </summary>
    /// <param name="nFromActorID">來源ID</param>
    /// <param name="SkillData">技能資料</param>
    /// <param name="ActorCmdType">buff生成來源</param>
    /// <param name="nTrgActorID">立即技能目標ID</param>
    /// <returns></returns>
    public int Add(long nFromActorID, SKILL_DATA SkillData, ActorCommandType ActorCmdType, ActorAtkCommand AtkCmd, long nTrgActorID)
    {
        // Returns -1, -2 or -3 when the skill data, the caster AI or the caster creature is
        // missing. When no target qualifies it returns CheckSkillCondition's nChkRes, which is
        // negative or 1 for a cast that only plays its cast-out FX. Otherwise it returns 1 after
        // every target has been processed. The caster's AI is looked up by nFromActorID, so the
        // caster must be registered with DnmAIModule.
        if (SkillData == null) return -1;
        DnmAI.DnmAIStateMachine MyAI = DnmAI.DnmAIModule.Instance.GetAIMachine(nFromActorID);
        if (MyAI == null) return -2;
        if (MyAI.MyCreature == null) return -3;

        #region 檢查技能施放條件
        int nChkRes = 0;
        // CheckSkillCondition may also rewrite AtkCmd.MyTarID before returning, and the
        // primary-target test further down compares against that updated id. Its list holds no
        // duplicates and only creatures that are alive and joined.
        List<long> listAcrors = CheckSkillCondition(MyAI.MyCreature, SkillData, AtkCmd, out nChkRes);
        int nCountActors = listAcrors.Count;
        if (nCountActors <= 0)
        {
            // The failure text is shown only when the caster is the actor the battle UI currently
            // focuses on. SkillRes gives an empty string for codes it does not list, such as -1040
            // or 1.
            if (MyAI.MyCreatureID == BattleUIController.Instance.FocusActorID)
            {
                DnmAI.DnmAIModule.Instance.m_LabelLog.text = string.Format("技能無法施放 nRes = {0}", SkillRes(nChkRes));
                DnmAI.DnmAIModule.Instance.m_LabelLog.gameObject.SendMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
                DnmAI.DnmAIModule.Instance.m_LabelLog.gameObject.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
            }
            // A positive code means the cast itself was valid but nothing was in range, for
            // example a setskill area cast on empty ground. The cast-out FX and sound still play
            // at the caster, scaled by the caster's scale times m_fCastOutScale when that factor
            // is positive, otherwise at scale 1.
            if (nChkRes > 0)
            {
                Actor3DBehaviour.AttackPerformanceInfo info = Actor3DBehaviour.NewPerformance(SkillData.n_FX);
                float scale = 1f;
                if (info.m_fCastOutScale > 0)
                    scale = MyAI.Scale * info.m_fCastOutScale;
                FxPlayer.ShowFxAtPos(info.castOutFx, MyAI.CurPos, scale, false);
                DNMTools.PlaySound(info.castOutClip);
            }

            return nChkRes;
        }
        #endregion
        // Both constants are bit masks tested against n_VALIDTARGET_FLAG: 10 holds the bit values
        // 2 and 8, and 5 holds 1 and 4. A skill matching any bit of the self-team mask sets
        // bActiveCheckFlag, which replaces the per-target NotifyBeAtk call with one
        // NotifyOtherSide call after the loop.
        const int VALIDTARGET_ENEMYTEAM = 10;//敵方對象
        const int VALIDTARGET_SELFTEAM = 5;//我方對象
        // Passed unchanged as the BuffType argument of DoEffect for every target.
        const BuffType CALL_MOB_DIZZY_TYPE = BuffType.BuffTypeDirct | BuffType.BuffTypeBuff;
        bool bActiveCheckFlag = false;
        if ((VALIDTARGET_SELFTEAM & SkillData.n_VALIDTARGET_FLAG) > 0) bActiveCheckFlag = true;

        for (int i = 0; i < nCountActors; i++)
        {
            long nTarActorID = listAcrors[i];
            Creature.CCreature TarActor = DnmAI.DnmAIModule.Instance.GetCreature(nTarActorID);
            if (TarActor == null) continue;

            // ACTIVE skills never roll, and skills whose target flag has none of the enemy-team
            // bits always hit; only the rest call CalHitRate. A miss shows a "0" in dark red over
            // the target and skips that target entirely, so it gets no buff, no effect, no hate
            // and no UI refresh.
            bool bHit = true;
            if (SkillData.n_SKILL_TYPE == (int)EFFECTTYPE.ACTIVE)//戰技不需判命中
            { }
            else
            {
                if((VALIDTARGET_ENEMYTEAM & SkillData.n_VALIDTARGET_FLAG) <= 0)//非敵方對象 永遠命中
                {}
                else
                { 
                    bHit = DnmFightModule.CalHitRate(MyAI.MyCreature, TarActor); //目標方是敵軍才需要計算命中否
                    if (bHit == false)
                    {
                        DnmAI.DnmAIStateMachine TarAI = DnmAI.DnmAIModule.Instance.GetAIMachine(nTarActorID);
                        if (TarAI != null && TarAI.m_Behaviour != null)
                        {
                            Color color = new Color(0.5f, 0, 0, 0.5f);
                            TarAI.m_Behaviour.m_Behaviour.ShowHPText("0", color, 2, true, 1, false);                            
                        }
                        continue;
                    }
                }
            }


            //Buff id
            m_BuffSeqID++;
            // The counter has already advanced even when this guard skips the target, so a skipped
            // id is never handed out again.
            if (TarActor.m_BuffSet.m_dicBuff.Count > 0 && TarActor.m_BuffSet.m_dicBuff.ContainsKey(m_BuffSeqID)) continue;
            CBuffEffect NewBuff = new CBuffEffect(m_BuffSeqID, nFromActorID, nTarActorID, SkillData);            
            NewBuff.m_bHit = bHit;
            NewBuff.m_bCritical = false;
            // Records how many targets the cast found. OnceEffect uses it to widen n_EXTEND for
            // the weapon-damage kinds: three targets with n_EXTEND 120 give (20 * 3) + 100 = 160.
            NewBuff.m_nPlayerNum = nCountActors;
            NewBuff.m_TrgActorID = nTrgActorID;
            // With an attack command, the command's primary target gets hit FX index 1 and every
            // other target index 2. Without one, the caster hitting itself gets 1 and anyone else
            // 2, and the caster's cast-out FX plays once for each target in this loop.
            if (AtkCmd != null)
            {
                NewBuff.m_bCritical = AtkCmd.Critical;
                
                if (AtkCmd.MyTarID == nTarActorID) NewBuff.m_nHitFxIdx = 1;//AI方定義的第一傷
                else NewBuff.m_nHitFxIdx = 2;//AI方定義的第二傷以後
            }
            else
            {
                if (nFromActorID == nTarActorID) NewBuff.m_nHitFxIdx = 1;//對自己
                else NewBuff.m_nHitFxIdx = 2;//對別人
                MyAI.m_Behaviour.PlayFx(NewBuff.m_SkillData.n_FX, FxType.FxCastOut, MyAI.Scale);
            }
            // Misses were skipped above, so bHit is true on every path that reaches here. The buff
            // is therefore always stored in the target's own module, keyed by its sequence id,
            // before DoEffect runs.
            if(bHit) TarActor.m_BuffSet.m_dicBuff.Add(m_BuffSeqID, NewBuff);
            
            // Without an attack command the defaults are hit 1 of hit type 10. Here 10 / 10 gives
            // 1 and 10 % 10 gives 0, and OnceEffect treats a units digit of 0 as one hit.
            int nHitIdx = 1;
            int nHitType = 10;
            if (AtkCmd != null)
            {
                nHitIdx = AtkCmd.HitIdx;
                nHitType = AtkCmd.HitType;
            }
            // DoEffect returns true when at least one table entry was applied; only then are hit
            // FX and knockback considered.
            bool bDoEff = DoEffect(NewBuff, ActorCmdType, CALL_MOB_DIZZY_TYPE, nHitIdx, nHitType);
            if(bDoEff)
            {
                // The tens digit of nHitType is compared with the single, double and triple hit
                // triggers; for example, 32 gives 3 here. Other tens digits apply the effect
                // without hit FX or knockback.
                int nFirst = nHitType / 10; //攻擊次數
                int nTmp = nHitType % 10;
                if (nFirst == (int)EFFECT_TRIGGER.AB_SINGLEHIT ||
                    nFirst == (int)EFFECT_TRIGGER.AB_DOUBLEHIT ||
                    nFirst == (int)EFFECT_TRIGGER.AB_TRIPLEHIT
                )
                {
                    DnmAI.DnmAIStateMachine TarAI = DnmAI.DnmAIModule.Instance.GetAIMachine(nTarActorID);
                    if (TarAI != null)
                    {
                        ShowHitFx(NewBuff, TarAI);
                        // The continuous and status FX start only on the first hit, so a multi-hit
                        // attack does not restart them on later hits.
                        if (nHitIdx == 1 && NewBuff.m_SkillData != null)
                        {
                            TarAI.m_Behaviour.PlayFx(NewBuff.m_SkillData.n_FX, FxType.FxContinuous, TarAI.Scale);
                            TarAI.m_Behaviour.PlayFx(NewBuff.m_SkillData.n_FX, FxType.FxStatus, TarAI.Scale);
                        }
                        float fMoveOffset = 0;
                        bool bOffAtk = false;
                        // The knockback distance is the skill's n_MOVE_RANGE unless its move type
                        // is NotMove. A distance of 0 or below does nothing.
                        if (NewBuff.m_SkillData.n_MOVE_TYPE != (int)MOVETYPE.NotMove)
                        {
                            fMoveOffset = NewBuff.m_SkillData.n_MOVE_RANGE;
                        }
                        else if (SkillData.n_MOVE_TYPE == (int)MOVETYPE.AtkNotmove)
                        {
                            bOffAtk = true;
                        }
                        if (bOffAtk)
                        {
                            fMoveOffset = 0;
                        }
                        // Knockback is skipped while the target is casting or while its behaviour
                        // is not updating direction. Otherwise the target switches to the
                        // beat-back state and receives the caster-to-target direction, with x and
                        // z truncated to int before they reach OnNotify.
                        if (TarAI.MyCreature != null && fMoveOffset > 0)
                        {
                            if (TarAI.MyCreature.Casting == true) { }
                            else if (TarAI.m_Behaviour.m_Behaviour.m_bUpdateDir == false) { }
                            else
                            {
                                Vector3 vDirTmp = TarAI.CurPos - MyAI.CurPos;
                                TarAI.SwitchState(DnmAISTATE.e_STATE_BEATBACK);
                                TarAI.OnNotify(5, (int)vDirTmp.x, (int)vDirTmp.z, fMoveOffset);
                            }
                        }
                    }
                }
                else{
                }
            }

            //仇恨
            if (nHitIdx == 1 && SkillData.n_HATE != 0) //第一次效果量才作用仇恨
            {
                // Hate is raised only on the first hit, and here only for skills without a
                // self-team bit, notifying once per target. Self-team skills notify once after the
                // loop instead.
                if (bActiveCheckFlag == false)
				{
					//敵方仇恨值 修改方式-> SkillData.n_HATE
					DnmAI.DnmAIModule.Instance.NotifyBeAtk(nFromActorID, nTarActorID, SkillData.n_HATE);
				}
            }

            // Each target that was not skipped gets its skill-slot and item UI refreshed, whether
            // or not its effect applied.
            BattleUIController.Instance.UpdateSlotSkillUI(nTarActorID);
            BattleUIController.Instance.UpdateItemUI(nTarActorID);
        }
        // Clears the caster's trigger partner. The trigger paths in OnceEffect and KeepEffect set
        // this value before launching a triggered skill, and CheckValidTargetFlag's 0x80 bit
        // matches against it, so it must not carry over to the next cast.
        MyAI.MyCreature.m_BuffSet.m_TrgActorID = 0;//reset技能目標方

        if (bActiveCheckFlag)
        {
            DnmAI.DnmAIModule.Instance.NotifyOtherSide(nFromActorID, SkillData.n_HATE);//友軍仇恨 修改方式-> SkillData.n_HATE
        }


        return 1;
    }
    #region Buff 處理

    /// <summary>
    /// 取得Buff(by ActorID)
    /// </summary>
    public CBuffEffect Get(long nID)
    {
        // Returns null for a missing id or for any id of 0 or below; Add's counter starts at 1, so
        // no stored buff has such an id.
        if (m_dicBuff == null) return null;
        if (m_dicBuff.Count <= 0) return null;
        if (nID <= 0) return null;
        bool bChk = m_dicBuff.ContainsKey(nID);
        if (bChk)
        {
            return m_dicBuff[nID];
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// 刪除Buff
    /// </summary>
    public bool Del(long nID)
    {
        // Only removes the dictionary entry and does not revert the buff's effects. DelEffect and
        // DelStackBuff call DelEff first for that.
        if (m_dicBuff.Count <= 0) return false;
        if (m_dicBuff.ContainsKey(nID) == false) return false;
        return m_dicBuff.Remove(nID);
    }


    /// <summary>
    /// 刪除來源ID小於0的Buff
    /// </summary>
    public void DelReliveBuff()
    {
        // Buffs with a negative source id are gathered first and deleted afterwards. DelEffect
        // removes entries from m_dicBuff, and changing a Dictionary while enumerating it throws.
        if (m_dicBuff == null || m_dicBuff.Count <= 0) return;
        List<CBuffEffect> list = new List<CBuffEffect>();
        foreach (KeyValuePair<long, CBuffEffect> Pair in m_dicBuff)
        {
            if (Pair.Value == null) continue;
            if (Pair.Value.m_SourceID >= 0) continue;
            list.Add(Pair.Value);
        }
        foreach (CBuffEffect iBuff in list)
        {
            DelEffect(iBuff);
        }
    }
    public void DelAllBuff()
    {
        // Reverts, through DelEff, every buff except passive and direct skills, but leaves all
        // entries in m_dicBuff.
        if (m_dicBuff == null || m_dicBuff.Count <= 0) return;
        foreach (KeyValuePair<long, CBuffEffect> Pair in m_dicBuff)
        {
            CBuffEffect Buff = Pair.Value;
            if (Buff == null) continue;
            if (Buff.m_SkillData == null) continue;
            int type = Buff.m_SkillData.n_SKILL_TYPE;
            if (type == (int)EFFECTTYPE.PASSIVE) continue;
            if (type == (int)EFFECTTYPE.DIRECT) continue;
            Buff.DelEff();
            Buff = null;
        }
    }
    #endregion

    #region Buff 狀態效果
    /// <summary>
    /// 檢查Buff自身技能是否有相同彼此外加
    /// </summary>
    /// <param name="nEigen">效果種類</param>
    public bool FindBuffStack(int nEigen)
    {
        // True as soon as any stored buff's skill has the given n_EIGEN_BUFF; an eigen of 0 or
        // below never matches.
        if (nEigen <= 0) return false;
        foreach (KeyValuePair<long, CBuffEffect> Pair in m_dicBuff)
        {
            CBuffEffect Buff = Pair.Value;
            if (Buff == null) continue;
            if (Buff.m_SkillData == null) continue;
            if (nEigen == Buff.m_SkillData.n_EIGEN_BUFF)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 取得正在疊加效果的Buff列表
    /// </summary>
    public List<long> GetListForBuffStack(int nEigen)
    {
        // Returns null for an eigen of 0 or below and an empty list when nothing matches. The keys
        // are copied out, so callers can delete buffs while walking the list.
        if (nEigen <= 0) return null;
        List<long> list = new List<long>();
        foreach (KeyValuePair<long, CBuffEffect> Pair in m_dicBuff)
        {
            CBuffEffect Buff = Pair.Value;
            if (Buff == null) continue;
            if (Buff.m_SkillData == null) continue;
            if (nEigen == Buff.m_SkillData.n_EIGEN_BUFF)
            {
                list.Add(Pair.Key);
            }
        }
        return list;
    }
    /// <summary>
    /// 依據指定[狀態疊加]修改Buff時間
    /// </summary>
    /// <param name="fSec">調整時間秒數</param>
    /// <param name="nBuffStack">狀態疊加</param>
    public void SetBuffTimer(float fSec, int nBuffStack)
    {
        // Every buff sharing the eigen gets the new duration, truncated to whole seconds (2.7
        // becomes 2). It is written both to its skill data's n_DURATION and to its timer total,
        // and then the timer restarts.
        List<long> ret = GetListForBuffStack(nBuffStack);
        if (ret == null) return;
        for (int i = 0; i < ret.Count; i++)
        {
            long id = ret[i];
            CBuffEffect GetBuff = Get(id);
            if (GetBuff == null) continue;
            if (GetBuff.m_SkillData == null) continue;
            if (GetBuff.m_Timer == null) continue;
            GetBuff.m_SkillData.n_DURATION = (int)fSec;
            GetBuff.m_Timer.m_fSecTotal = (int)fSec;
            GetBuff.m_Timer.Reset();
        }
    }
    /// <summary>
    /// 依據指定[狀態疊加]刪除Buff
    /// </summary>
    /// <param name="nBuffStack">狀態疊加</param>
    public void DelStackBuff(int nBuffStack)
    {
        // Each matching buff has its effects reverted by DelEff and is then removed by id. The id
        // list was built beforehand, so removing entries here does not disturb an enumeration.
        List<long> ret = GetListForBuffStack(nBuffStack);
        if (ret == null) return;
        for (int i = 0; i < ret.Count; i++)
        {
            long id = ret[i];
            CBuffEffect GetBuff = Get(id);
            if (GetBuff == null) continue;
            GetBuff.DelEff();
            Del(id);
        }
    }
    #endregion

    #region 狀態免疫

    /// <summary>
    /// 增加免疫技能
    /// </summary>
    public bool AddResist(int nEigen)
    {
        // Adding an eigen that is already present still returns true and keeps a single copy;
        // false comes only from a missing list or an eigen of 0 or below.
        if (m_listResist == null) return false;
        if (nEigen <= 0) return false;
        bool bChk = m_listResist.Contains(nEigen);
        if (bChk) return true;
        m_listResist.Add(nEigen);
        return true;
    }
    /// <summary>
    /// 移除技能免疫
    /// </summary>
    public bool DelResist(int nEigen)
    {
        // Returns false when the eigen is absent, so true means an entry was actually removed.
        if (m_listResist == null) return false;
        if (nEigen <= 0) return false;
        bool bChk = m_listResist.Contains(nEigen);
        if (bChk == false) return false;
        bool bREs = m_listResist.Remove(nEigen);
        return bREs;
    }
    /// <summary>
    /// 檢查是否屬於免疫技能
    /// </summary>
    public bool CheckResist(int nEigen)
    {
        // OnceEffect and KeepEffect call this on the target's module with the buff skill's
        // n_EIGEN_BUFF. A match makes them return without applying anything.
        if (m_listResist == null) return false;
        if (m_listResist.Count <= 0) return false;
        bool bChk = m_listResist.Contains(nEigen);
        return bChk;
    }
    #endregion
    #region RegardingSkillData
    /// <summary>
    /// 取得技能對象
    /// </summary>
    /// <param name="MyCre">施法者</param>
    /// <param name="SkillData">觸發技能資料</param>
    /// <param name="AtkCmd">執行命令</param>
    /// <param name="nChkRes">技能施放結果提示</param>
    /// <param name="PreviewData">技能預覽顯示</param>
    public static List<long> CheckSkillCondition(Creature.CCreature MyCre, SKILL_DATA SkillData, ActorAtkCommand AtkCmd, out int nChkRes, SkillPreviewRenderer.InitialInput PreviewData = null)
    {
        // Builds the target list plus a status code in nChkRes. The code is 0 normally, a negative
        // code on early failure, 1 for setskill area casts or the self-targeting case below, and
        // -105 when nothing qualifies. PreviewData, when given, is reset and then filled with the
        // rectangle or circle to draw. Every exit returns a list, never null.
        List<long> listActorID = new List<long>();
        listActorID.Clear();
        nChkRes = 0;
        // IsPlay is cleared first, so later branches can tell whether a preview shape was already
        // written during this call.
        if (PreviewData != null) PreviewData.IsPlay = false;

        if (MyCre == null) {nChkRes = -101; return listActorID;}
        if (SkillData == null) {nChkRes = -102; return listActorID;}

        #region check 是否符合角色限制
        // An n_ROLE_TYPE of 0 allows any caster; otherwise the caster's RoleType must share at
        // least one bit with it.
        if (SkillData.n_ROLE_TYPE != 0)
        {
            int nRoleChk = MyCre.RoleType & SkillData.n_ROLE_TYPE;
            if (nRoleChk <= 0) { nChkRes = -103; return listActorID; }//role is not match
        }
        #endregion

        #region check skill data
        DnmAI.DnmAIStateMachine MyAI = DnmAI.DnmAIModule.Instance.GetAIMachine(MyCre.ID);
        if (MyAI == null) { nChkRes = -104; return listActorID; }

        Vector3 vMyPos = Vector3.zero;
        // The area is centred on the attack command's source position when a command is given,
        // otherwise on the caster's current position.
        if (AtkCmd != null)
        {
            vMyPos.x = AtkCmd.SourcePos.x;
            vMyPos.y = AtkCmd.SourcePos.y;
            vMyPos.z = AtkCmd.SourcePos.z;
        }
        else
        {
            vMyPos = MyAI.CurPos;//戰技執行中點，由技能開始施放到效果量產生期間 都以施放者為區域中心
        }
        const int RECT_AREA = 2;
        List<Vector3> listRect = null;//長寬
        // The rectangle runs from the centre toward the AI's attack position, and fewer than four
        // corners aborts with -1041. The preview receives the corners in the order 1, 3, 0, 2, and
        // only if no shape was written yet.
        if (SkillData.n_EFFECT_AREA_TYPE == (int)SkillAreaType.RECT)
        {
            listRect = Math3d.CalRect4Pt(vMyPos, MyAI.m_vAtkPos, SkillData.n_EFFECT_AREA_RADIUS, SkillData.n_MODIFY_RANGE);
            if (listRect == null) {nChkRes = -1040; return listActorID;}
            if (listRect.Count < 4) {nChkRes = -1041; return listActorID;}
            if (PreviewData != null)//PreviewInfo
            {
                if(PreviewData.IsPlay == false)
                {
                    if (PreviewData.Vertices == null) PreviewData.Vertices = new Vector3[4];                    
                    PreviewData.SkillData = SkillData;

                    PreviewData.IsPlay = true;

                    PreviewData.Vertices[0] = listRect[1];
                    PreviewData.Vertices[1] = listRect[3];
                    PreviewData.Vertices[2] = listRect[0];
                    PreviewData.Vertices[3] = listRect[2];
                }
            }
        }
        int nTargetFlg = SkillData.n_VALIDTARGET_FLAG;//對象
        int nSchoolFlg = SkillData.n_SCHOOL_FLAG;//屬性
        int nRoleFlg = SkillData.n_ROLE_FLAG;//類別
        int nTargeting = SkillData.n_TARGETING;
        // AIlockskill targeting with no target flag falls back to 1, which CheckValidTargetFlag
        // treats as the caster itself.
        if (nTargeting == (int)TARGETINGTYPE.AIlockskill && nTargetFlg <= 0) nTargetFlg = 1;
        #endregion

        #region 範圍掛鉤目標AI通知狀態
        // Candidates come from the static creature pool shared by all state machines. Dead
        // creatures and those not joined are dropped first; the school, role and target-flag
        // filters must then all pass.
        foreach (KeyValuePair<long, Creature.CCreature> Pair in DnmAI.DnmAIStateMachine.m_CreaturePool)
        {
            Creature.CCreature TarCre = Pair.Value;
            if (TarCre == null) continue;
            if (TarCre.IsDead()) continue;
            if (TarCre.JoinGame == false) continue;

            bool bCheck = false;

            bCheck = CheckSchoolFlag(TarCre, nSchoolFlg);//屬性
            if (bCheck == false) continue;

            bCheck = CheckRoleFlag(TarCre, nRoleFlg);//類別
            if (bCheck == false) continue;

            //對象
            bCheck = CheckValidTargetFlag(MyCre, TarCre, nTargetFlg);
            if (bCheck == false) continue;
            //Filt Area
            int nRadius = SkillData.n_EFFECT_AREA_RADIUS;
            // A radius of 100 or more applies no position test, so every creature passing the flag
            // filters is accepted.
            if (nRadius >= 100) //施放者本身Range
            {
            }
            else if (nRadius <= 0)//為單體 同時須檢查是否為指定施放對象
            {
                // With a radius of 0 or below, setskill accepts every creature that matches the
                // flags. The three lock-based targetings below need a locked target, and any other
                // targeting adds no test.
                if (nTargeting == (int)TARGETINGTYPE.setskill)
                { }
                else if (nTargeting == (int)TARGETINGTYPE.SKILL || nTargeting == (int)TARGETINGTYPE.AIlockskill || nTargeting == (int)TARGETINGTYPE.MYSELFTARGETTING)
                { 
                    Creature.CCreature TarCreture = null;
                    // The locked target comes from the attack command's MyTarID, else from the
                    // caster AI's target. A target flag of exactly 1 forces the caster itself.
                    if (AtkCmd != null)//有攻擊指令通常代表戰技由攻擊事件觸發
                    {
                        TarCreture = DnmAI.DnmAIModule.Instance.GetCreature(AtkCmd.MyTarID);
                    }
                    else
                    {
                        TarCreture = MyAI.TargetCreature;
                    }
                    if (nTargetFlg == 1) TarCreture = MyCre;

                    // Without a lock, the WORLD bit rejects every candidate and otherwise only the
                    // caster passes. With a lock, other creatures pass only when the WORLD bit is
                    // set, so a single-target skill reaches just its locked target.
                    if (TarCreture == null) 
                    {
                        if ((nTargetFlg & (int)EFFECT_TARGETTYPE.WORLD) > 0) continue; //TarCreture == null && 世界 = 0x10
                        else if (TarCre.ID == MyCre.ID) {}
                        else continue;//TarCreture == null && 不是鎖定世界目標
                    }
                    else if (TarCre.ID != TarCreture.ID)
                    {
                        if ((nTargetFlg & (int)EFFECT_TARGETTYPE.WORLD) > 0) { }//TarCreture != null && 世界 = 0x10
                        else continue;//TarCreture != null && 不是鎖定世界目標
                    }
                }
            }
            else//效果範圍
            {
                // Rewrites the area type to DOT on the SkillData object itself for setskill casts.
                // The checks below, and any later use of the same object, then see a circle.
                if (SkillData.n_EFFECT_AREA_TYPE == (int)SkillAreaType.RECT && nTargeting == (int)TARGETINGTYPE.setskill) SkillData.n_EFFECT_AREA_TYPE = (int)SkillAreaType.DOT;//只是單純 預設為選取A點B點的技能，而非矩型特定條件技能
                // Setting 1 here makes Add treat an empty result as a valid cast that only shows
                // cast-out FX.
                if (nTargeting == (int)TARGETINGTYPE.setskill) nChkRes = 1;
                
                if (SkillData.n_EFFECT_AREA_TYPE == (int)SkillAreaType.DOT)//圓點
                { 
                    DnmAI.DnmAIStateMachine TarAI = DnmAI.DnmAIModule.Instance.GetAIMachine(TarCre.ID);
                    if (TarAI == null) continue;//缺少效果對象的AI
                    if (nTargeting == (int)TARGETINGTYPE.setskill)
                    {
                        // The squared distance is cast to int before the comparison. With radius
                        // 5, a target at distance 6 gives 36 > 25 and is dropped, while one at 5.0
                        // gives 25 and stays.
                        int nSqrMag = (int)Vector3.SqrMagnitude(TarAI.CurPos - vMyPos);
                        if (nSqrMag > nRadius * nRadius) continue;//技能施放點在範圍外

                        if (PreviewData != null)//PreviewInfo
                        {
                            PreviewData.SkillData = SkillData;
                            PreviewData.Radius = nRadius;
                            PreviewData.Center = new Vector3(vMyPos.x, vMyPos.y, vMyPos.z);
                            PreviewData.IsPlay = true;
                        }

                    }
                    else if (nTargeting == (int)TARGETINGTYPE.SKILL || nTargeting == (int)TARGETINGTYPE.AIlockskill)
                    {
                        Creature.CCreature TarCreture = MyAI.TargetCreature;
                        // When the flag is exactly ENEMYTEAM and nothing is locked,
                        // AI_Act_RandomEnemy picks a target, which is read back from the AI. If it
                        // is still null, the candidate is skipped.
                        if (nTargetFlg == (int)EFFECT_TARGETTYPE.ENEMYTEAM && TarCreture == null)
                        {
                            AI_Act_RandomEnemy act = new AI_Act_RandomEnemy();
                            act.Action(IntPtr.Zero, MyCre.ID);
                            if (MyAI.TargetCreature == null) continue;
                            TarCreture = MyAI.TargetCreature;
                        }
                        if (TarCreture != null)
                        {
                            DnmAI.DnmAIStateMachine TarAI_creture = DnmAI.DnmAIModule.Instance.GetAIMachine(TarCreture.ID);
                            if (TarAI_creture == null) continue;//缺少效果對象的AI
                            Vector3 vPointTest = Vector3.zero;
                            // The circle is centred on the locked target for SKILL and on the
                            // caster AI's attack position for AIlockskill. The preview is
                            // rewritten for each candidate with the same centre.
                            if (nTargeting == (int)TARGETINGTYPE.SKILL) vPointTest = TarAI_creture.CurPos;//技能鎖定對象
                            else vPointTest = MyAI.m_vAtkPos;//本身對象
                            if (PreviewData != null)//PreviewInfo
                            {
                                PreviewData.SkillData = SkillData;
                                PreviewData.Radius = nRadius;
                                PreviewData.Center = vPointTest;
                                PreviewData.IsPlay = true;
                            }
                            int nSqrMag = (int)Vector3.SqrMagnitude(TarAI.CurPos - vPointTest);
                            if (nSqrMag > nRadius * nRadius) continue;//技能施放點在範圍外
                        }
                        else//沒有技能鎖定對象
                        {
                            // With no locked target the preview is drawn once, centred on the
                            // attack position for AIlockskill or the world origin otherwise, and
                            // no candidate can be selected.
                            Vector3 vPointTest = Vector3.zero;
                            if (nTargeting == (int)TARGETINGTYPE.AIlockskill) vPointTest = MyAI.m_vAtkPos;//本身對象
                            if (PreviewData != null && PreviewData.IsPlay == false)//PreviewInfo
                            {
                                PreviewData.SkillData = SkillData;
                                PreviewData.Radius = nRadius;
                                PreviewData.Center = vPointTest;
                                PreviewData.IsPlay = true;
                            }
                            continue;
                        }
                    }
                }
                else if(SkillData.n_EFFECT_AREA_TYPE == RECT_AREA)//矩形
                {
                    // Membership is tested with the corners in the order 0, 2, 1, 3; without a
                    // valid rectangle no candidate passes.
                    DnmAI.DnmAIStateMachine TarAI = DnmAI.DnmAIModule.Instance.GetAIMachine(TarCre.ID);
                    if (TarAI == null) continue;
                    if (listRect != null && listRect.Count >= 4) 
                    {
                        bool bCurAreaRect = Math3d.IsPointInRectangle(TarAI.CurPos, listRect[0], listRect[2], listRect[1], listRect[3]);
                        if (bCurAreaRect == false) continue;//技能施放點在範圍外
                    }
                    else 
                    {
                        continue;
                    }
                }
            }
            //---check ActorID---
            bCheck = listActorID.Contains(TarCre.ID);
            if (bCheck) continue;
            listActorID.Add(TarCre.ID);
        }

        // An empty result reports -105 unless a positive code was already set. A caster with a
        // negative id using MYSELFTARGETTING reports 1 instead, so Add plays its cast-out FX.
        if (listActorID.Count <= 0)
        {
            if (nChkRes <= 0) nChkRes = -105;//最後找不到目標

            if (MyCre.ID < 0 && nTargeting == (int)TARGETINGTYPE.MYSELFTARGETTING) nChkRes = 1;
        }
        #endregion

        #region AtkCmd Reset
        // These writes happen after target collection, so Add sees the updated MyTarID when
        // choosing hit FX. setskill points it at the caster, and SKILL fills an unset id from the
        // AI's target.
        if (AtkCmd != null)
        {
            if (nTargeting == (int)TARGETINGTYPE.setskill)
            { AtkCmd.MyTarID = MyCre.ID; }// 給AtkCmd Onhit 方便判斷
            else if (nTargeting == (int)TARGETINGTYPE.SKILL && AtkCmd.MyTarID <= 0)
            {
                if (MyAI.TargetCreature != null) AtkCmd.MyTarID = MyAI.TargetCreature.ID;
            }
        }
        #endregion
        return listActorID;//技能施放點在範圍內
    }

    /// <summary>
    /// One matching bit is enough. Bits 1 and 16 accept the caster itself. ENEMYTEAM accepts
    /// creatures sharing no faction bits (factions 1 and 2 give 0), and SELFTEAM accepts others
    /// sharing one (1 and 3 give 1). Bit 8 accepts a creature whose AI has the caster as
    /// TrgCreatureID, and 0x80 accepts the creature in the caster's m_TrgActorID. A flag of 0 or
    /// below matches nothing.
    /// </summary>
    public static bool CheckValidTargetFlag(Creature.CCreature MyCre, Creature.CCreature TarCre, int nTargetFlag)
    {
        if (MyCre == null) return false;
        if (TarCre == null) return false;
        if (nTargetFlag <= 0) return false;
        bool bChk = false;
        if ((nTargetFlag & 1) > 0 && TarCre.ID == MyCre.ID) { bChk = true; }
        if ((nTargetFlag & (int)EFFECT_TARGETTYPE.ENEMYTEAM) > 0 && (MyCre.Faction & TarCre.Faction) == 0) { bChk = true; }
        if ((nTargetFlag & (int)EFFECT_TARGETTYPE.SELFTEAM) > 0 && (MyCre.Faction & TarCre.Faction) > 0 && MyCre.ID != TarCre.ID) { bChk = true; }
        if ((nTargetFlag & 16) > 0 && TarCre.ID == MyCre.ID) { bChk = true; }


        if ((nTargetFlag & 8) > 0)//效果對象 與 影響關係 
        {
            DnmAI.DnmAIStateMachine TarActor = DnmAI.DnmAIModule.Instance.GetAIMachine(TarCre.ID);
            if (TarActor != null && TarActor.TrgCreatureID == MyCre.ID) { bChk = true; }
        }

        if ((nTargetFlag & 0x80) > 0 && MyCre.m_BuffSet.m_TrgActorID == TarCre.ID) { bChk = true; }

        return bChk;
    }
    /// <summary>
    /// A flag of 0 or below accepts every creature, and this check comes before the null test, so
    /// even a null target passes. Otherwise the target's MagicArea must share a bit with the flag.
    /// </summary>
    public static bool CheckSchoolFlag(Creature.CCreature TarCre, int nTargetFlag)
    {
        if (nTargetFlag == 0) return true;//不分屬性
        if (nTargetFlag < 0) return true;//不成立...
        if (TarCre == null) return false;
        bool bChk = false;
        if ((TarCre.MagicArea & nTargetFlag) > 0) { bChk = true; }
        return bChk;
    }
    /// <summary>
    /// Same rule as CheckSchoolFlag, tested against the target's RoleType.
    /// </summary>
    public static bool CheckRoleFlag(Creature.CCreature TarCre, int nTargetFlag)
    {
        if (nTargetFlag == 0) return true;//不分類別
        if (nTargetFlag < 0) return true;//不成立...
        if (TarCre == null) return false;
        bool bChk = false;
        if ((TarCre.RoleType & nTargetFlag) > 0) { bChk = true; }
        return bChk;
    }

    /// <summary>
    /// 判斷英雄武將 或是 小怪兵等等類別
    /// </summary>
    public static bool CheckIntensityFlag(Creature.CCreature TarCre, int nTargetFlag)
    {
        // Same rule again, tested against INTENSITY.
        if (nTargetFlag == 0) return true;
        if (nTargetFlag < 0) return true;
        if (TarCre == null) return false;
        bool bChk = false;
        if ((TarCre.INTENSITY & nTargetFlag) > 0) { bChk = true; }
        return bChk;
    }
    #endregion
    #region 效果

    #region Effect to Function

    /// <summary>
    /// 施展一次技能效果 direct
    /// </summary>
    /// <param name="Buff">Buff</param>
    /// <param name="ActorCmdType">技能來源</param>
    /// <param name="nBuffType">技能Buff類型</param>
    /// <param name="nHitIdx">第一傷/第二傷</param>
    /// <param name="nHitType">連擊(兩擊/三擊)</param>
    /// <returns></returns>
    public bool DoEffect(CBuffEffect Buff, ActorCommandType ActorCmdType, BuffType nBuffType, int nHitIdx ,int nHitType)
    {
        // Reads up to three table rows named by the skill. The direct and over-time rows give up
        // to m_EffDirNum entries each, from columns suffixed _1 and _2, and the buff row gives up
        // to m_EffKeepNum keep entries. Each entry with a positive type goes to OnceEffect or
        // KeepEffect, and the result is true when any of them reported success.
        if (Buff == null) return false;
        if (Buff.m_SkillData == null) return false;
        bool bValue = false;//回傳結果-數值

        int nEDir = Buff.m_SkillData.n_EFFECT_DIRECT;
        int nEOT = Buff.m_SkillData.n_EFFECT_OVERTIME;

        int nDirect = (int)nBuffType & (int)BuffType.BuffTypeDirct;//瞬間 傷害 治癒	
        int nOverTime = (int)nBuffType & (int)BuffType.BuffTypeOverTime;//持續 eot
        // Direct entries run on every hit. n_EXTEND is read only for these; over-time entries do
        // not read that column.
        if (nEDir > 0)
        {
            DataRow drEDir = ConstDataUtil.GetRowData(nEDir);
            if (drEDir != null)
            {
                for (int i = 0; i < m_EffDirNum; i++)
                {
                    int nNum = i + 1;
                    int type = ConstDataUtil.ParseCol<int>(drEDir, string.Format("n_EFFECT_DIRECT_{0}", nNum));
                    if (type <= 0) continue;
                    //EFFECT_DIRECT 這個值看API 意義 ie.0-無,1-攻擊,2-治療
                    EffDirect EffData = new EffDirect();
                    EffData.n_EFFECT_DIRECT = type;
                    EffData.n_ID = ConstDataUtil.ParseCol<int>(drEDir, string.Format("n_ID"));
                    EffData.f_EFFECT_VALUE_X = ConstDataUtil.ParseCol<float>(drEDir, string.Format("f_EFFECT_VALUE_X_{0}", nNum));
                    EffData.n_EFFECT_VALUE_Y = ConstDataUtil.ParseCol<int>(drEDir, string.Format("n_EFFECT_VALUE_Y_{0}", nNum));
                    EffData.f_EXTRA_BONUS_X = ConstDataUtil.ParseCol<float>(drEDir, string.Format("f_EXTRA_BONUS_X_{0}", nNum));
                    EffData.n_AGAINST = ConstDataUtil.ParseCol<int>(drEDir, string.Format("n_AGAINST_{0}", nNum));
                    EffData.n_EXTEND = ConstDataUtil.ParseCol<int>(drEDir, string.Format("n_EXTEND_{0}", nNum));//傷害模式

                    // OnceEffect returns 1 for any entry that passes its guards, so bValue becomes
                    // true even for kinds that change no numbers.
                    int nUpdata = OnceEffect(Buff, EffData, ActorCmdType, nHitIdx, nHitType);//直接效果
                    if (nUpdata > 0) bValue = true;
                }
            }
        }
        // Hits after the first stop here. Over-time and keep effects are therefore applied once
        // per buff, while direct damage repeats per hit.
        if(nHitIdx > 1) return bValue; //效果量(直接 一次性)
        if (nEOT > 0)
        {
            DataRow drEOT = ConstDataUtil.GetRowData(nEOT);
            if (drEOT != null)
            {
                for (int j = 0; j < m_EffDirNum; j++)
                {
                    int nNum = j + 1;
                    int type = ConstDataUtil.ParseCol<int>(drEOT, string.Format("n_EFFECT_DIRECT_{0}", nNum));
                    if (type <= 0) continue;
                    //EFFECT_DIRECT 這個值看API 意義 ie.0-無,1-攻擊,2-治療
                    EffDirect EffData = new EffDirect();
                    EffData.n_EFFECT_DIRECT = type;
                    EffData.n_ID = ConstDataUtil.ParseCol<int>(drEOT, string.Format("n_ID"));
                    EffData.n_INTERVAL_EOT = ConstDataUtil.ParseCol<int>(drEOT, string.Format("n_INTERVAL_EOT_{0}", nNum));
                    EffData.f_EFFECT_VALUE_X = ConstDataUtil.ParseCol<float>(drEOT, string.Format("f_EFFECT_VALUE_X_{0}", nNum));
                    EffData.n_EFFECT_VALUE_Y = ConstDataUtil.ParseCol<int>(drEOT, string.Format("n_EFFECT_VALUE_Y_{0}", nNum));
                    EffData.f_EXTRA_BONUS_X = ConstDataUtil.ParseCol<float>(drEOT, string.Format("f_EXTRA_BONUS_X_{0}", nNum));
                    // Over-time entries also fire once immediately. Those with a positive interval
                    // go to AddOnceEff, and UpdateIntervalTimer later replays the entries held in
                    // the buff's m_dicOnceEff whenever their interval timer ends.
                    int nUpdata = OnceEffect(Buff, EffData, ActorCmdType, nHitIdx, nHitType);
                    if (nUpdata > 0) bValue = true;
                    if (EffData.n_INTERVAL_EOT > 0) Buff.AddOnceEff(EffData);//加到持續效果中
                }
            }
        }

        #region 抓持續性效果
        int nBUFF = Buff.m_SkillData.n_EFFECT_BUFF;
        int nBuff = (int)nBuffType & (int)BuffType.BuffTypeBuff;//狀態 一次性
        if (nBUFF > 0)
        {
            DataRow drBUFF = ConstDataUtil.GetRowData(nBUFF);
            // A missing buff row returns whatever the direct and over-time entries produced.
            if (drBUFF == null) return bValue;
            for (int i = 1; i <= m_EffKeepNum; i++)
            {
                int nKeep = ConstDataUtil.ParseCol<int>(drBUFF, string.Format("n_EFFECT_BUFF{0}", i));
                if (nKeep <= 0) continue;
                EffKeep EffData = new EffKeep();
                EffData.n_EFFECT_KEEP = nKeep;
                EffData.n_VALUE = ConstDataUtil.ParseCol<int>(drBUFF, string.Format("n_VALUE_{0}", i));
                EffData.f_VALUE = ConstDataUtil.ParseCol<float>(drBUFF, string.Format("f_VALUE_{0}", i));
                EffData.f_ADDVALUE = ConstDataUtil.ParseCol<float>(drBUFF, string.Format("f_ADDVALUE_{0}", i));
                // Keep type 20 always gets n_VALUE 1, which also gets it past KeepEffect's guard
                // when the table gives 0 for both values.
                if (nKeep == 20) EffData.n_VALUE = 1;
                // Only entries that KeepEffect accepted are recorded with AddKeepEff. KeepEffect
                // may rewrite n_VALUE or f_VALUE first, so the recorded entry holds the values
                // actually applied.
                bool bUpdata = KeepEffect(Buff, EffData, ActorCmdType);//狀態效果
                if (bUpdata)
                {
                    Buff.AddKeepEff(EffData);//加到持續效果中
                    bValue = true;
                }
            }
        }

        #endregion
        return bValue;
    }

    public void DelEffect(CBuffEffect Buff)
    {
        // Reverts the buff through DelEff and refreshes its target's skill-slot and item UI. The
        // id is then removed from this module's dictionary, not from the target's.
        if (Buff == null) return;
        if (Buff.m_SkillData == null) return;
        Buff.DelEff();
        BattleUIController.Instance.UpdateSlotSkillUI(Buff.m_TargetID);
        BattleUIController.Instance.UpdateItemUI(Buff.m_TargetID);
        Del(Buff.m_nSeqID);
    }
    public void TimerProcess()
    {
        // m_dicBuff is enumerated only to collect work: expired ids go to m_listBuffSeq and live
        // buffs to m_listEff. Interval effects and deletions run after the loop, because they can
        // add or remove dictionary entries, and a Dictionary throws if it is changed while being
        // enumerated.
        if (m_dicBuff.Count <= 0) return;
        foreach (KeyValuePair<long, CBuffEffect> Pair in m_dicBuff)
        {
            if (Pair.Value == null) continue;
            CBuffEffect Buff = Pair.Value;
            if (Buff.m_Timer != null)
                Buff.m_Timer.Update();
            if (Buff.m_Timer.IsEnd)
            {
                // A buff that expires on this call gets no interval tick before it is deleted.
                m_listBuffSeq.Add(Pair.Key);
                continue;
            }
            m_listEff.Add(Buff);
        }
        if (m_listEff.Count > 0)
        {
            for (int i = 0; i < m_listEff.Count; i++)
            {
                UpdateIntervalTimer(m_listEff[i]);
            }
            m_listEff.Clear();
        }
        if (m_listBuffSeq.Count > 0)
        {
            for (int i = 0; i < m_listBuffSeq.Count; i++)
            {
                CBuffEffect Buff = m_dicBuff[m_listBuffSeq[i]];
                DelEffect(Buff);
                Buff = null;
                m_dicBuff.Remove(m_listBuffSeq[i]);
            }
            m_listBuffSeq.Clear();
        }
    }
    #region 技能 一次性效果
    public void UpdateIntervalTimer(CBuffEffect GetBuff)
    {
        // Each timed entry whose timer has ended is replayed as hit 1 of hit type 11, with command
        // type Buff, and its timer then restarts. An entry therefore fires once per interval for
        // as long as the buff lives.
        if (GetBuff == null) return;
        foreach (KeyValuePair<int, EffDirect> Pair in GetBuff.m_dicOnceEff)
        {
            EffDirect EffData = Pair.Value;
            if (EffData == null) continue;
            if (EffData.m_InterValTimer == null) continue;
            EffData.m_InterValTimer.Update();
            if (EffData.m_InterValTimer.IsEnd)
            {
                OnceEffect(GetBuff, EffData, ActorCommandType.Buff, 1 , 11);
                EffData.m_InterValTimer.Reset();
            }
        }
    }
    #endregion
 
    /// <summary>
    /// 技能 指令進入結束
    /// </summary>
    public void OnCmdFinish()
    {
        // Only forwards to DnmAIModule's OnCutInFinish.
        DnmAI.DnmAIModule.Instance.OnCutInFinish();
    }
    /// <summary>
    /// 施展一次技能效果 direct
    /// </summary>
    public int OnceEffect(CBuffEffect Buff, EffDirect EffData, ActorCommandType ActorCmdType, int nHitIdx, int nHitType)
    {
        // Returns 0 when the entry is skipped and 1 otherwise, whatever the effect did. An entry
        // needs a nonzero X or Y, a hit type of at least 10 and a positive hit index. It also
        // needs an AI and a creature for the target and a creature for the source, and the target
        // must not resist the skill's eigen.
        if (Buff == null || EffData == null) return 0;
        if(Buff.m_SkillData == null) return 0;
        if (EffData.f_EFFECT_VALUE_X == 0 && EffData.n_EFFECT_VALUE_Y == 0) return 0;
        if (nHitType < 10 || nHitIdx <= 0) return 0;
        //技能加成的AI方
        DnmAI.DnmAIStateMachine TarAI = DnmAI.DnmAIModule.Instance.GetAIMachine(Buff.m_TargetID);
        if (TarAI == null) return 0;
		if (TarAI.m_Behaviour == null) return 0;
        //施放技能方
        Creature.CCreature Sourcecre = DnmAI.DnmAIModule.Instance.GetCreature(Buff.m_SourceID);

        if (Sourcecre == null) return 0;
        //技能加成的被攻掠方
        Creature.CCreature TargetCre = TarAI.MyCreature;
        if (TargetCre == null) return 0;

        int nRoleType = Buff.m_SkillData.n_EIGEN_BUFF;
        bool bResit = false;
        if (TargetCre.m_BuffSet != null) bResit = TargetCre.m_BuffSet.CheckResist(nRoleType);//免疫技能列表 true :免疫
        if (bResit) return 0;
        
        int nHp = 0;
        //屬性計算
        float fJobScale = 0f;
        // The bonus f_EXTRA_BONUS_X is added to the multiplier only when the skill type is 1, the
        // skill has a school, and the caster's MagicArea shares a bit with it. For example, X 1.2
        // plus bonus 0.3 scales the attack by 1.5.
        if (Buff.m_SkillData.n_SKILL_TYPE == 1 &&
            Buff.m_SkillData.n_SCHOOL != 0
            )
        {
            int nGetJobArea = Sourcecre.MagicArea & Buff.m_SkillData.n_SCHOOL;//施法者本身屬性
            if (nGetJobArea > 0)
            {
                fJobScale = EffData.f_EXTRA_BONUS_X;
            }
        }
        //第二傷以後 只有物理攻擊與機率觸發才繼續計算
        if (EffData.n_EFFECT_DIRECT == (int)EFFECT_CHANGE.ATTACK_MCRIT)
        { }
        else if (EffData.n_EFFECT_DIRECT == (int)EFFECT_CHANGE.PROBABILITY)
        { }
        else if (nHitIdx > 1) return 0;

        switch (EffData.n_EFFECT_DIRECT)
        {
            case (int)EFFECT_CHANGE.ATTACK_MCRIT: //物魔則傷
            case (int)EFFECT_CHANGE.ATTACK_WSCRIT:
            {
                // The attack value times the multiplier, plus Y, is made positive and then reduced
                // by the target's value at index 3 relative to a level-based term. Example: target
                // value 50, m_nATK_VARIABLE_1 2 at caster level 10 (20), m_nATK_VARIABLE_2 30. The
                // denominator is 100, the fraction 0.5, and the damage is halved.
                int nCrit = Buff.m_bCritical == true ? 1 : 0;
                int nData = DnmFightModule.CalATK(Sourcecre, TargetCre, nCrit, true);
                int nCalAtk = (int)((float)nData * (EffData.f_EFFECT_VALUE_X + fJobScale));
                #region 武器傷害
                int nCalTargetWS = System.Math.Abs(nCalAtk + EffData.n_EFFECT_VALUE_Y);
                int nOrgPow = TargetCre.GetEffIntValue(3);

                int VariableA = DnmFightModule.Instance.m_nATK_VARIABLE_1 * Sourcecre.Level;//1:攻擊力修正值 * 2:本角色等級
                int nDtConst = DnmFightModule.Instance.m_nATK_VARIABLE_2;// 3:固定值
                float fDenominator = nOrgPow + VariableA + nDtConst; //equalSum(原本的武器傷害固定值+ VariableA + nDtConst)
                // A sum of 0 or below is replaced by 0.1, so the division never divides by zero.
                if (fDenominator <= 0) fDenominator = 0.1f;
                float fTotalPer = (float)nOrgPow / fDenominator;//原本的武器傷害除總和
                float fCalTargetWS = 1f;
                fCalTargetWS = 1f - fTotalPer;
                nCalTargetWS = (int)((float)nCalTargetWS * fCalTargetWS);
                #endregion
                //攻連修正
                #region 計算連打
                int nAdjust = 0;
                // Damage is split evenly over the number of hits in the units digit, and the last
                // hit also takes the remainder. For 101 over two hits (nHitType 32), hit 1 deals
                // 50 and hit 2 deals 50 + 1 = 51. A units digit of 0 counts as one hit, and the
                // hit FX type is 3 only for a tens digit of 3.
                int nFirst = nHitType / 10; //攻擊次數
                int nTmp = nHitType % 10;
                //	2-雙擊
                //	3-三擊
                int nHitTypeShowFx = (nFirst == 3) ? 3 : 1;
                if (nTmp <= 0) nTmp = 1;
                if (nHitIdx == nTmp && nCalTargetWS > 1)
                {
                    nAdjust = (nCalTargetWS % nTmp);
                }
                nCalTargetWS = nCalTargetWS / nTmp + nAdjust;
                if (nCalTargetWS < 0) nCalTargetWS = 1;
                if (Buff.m_bHit == false) nCalTargetWS = 1;//Miss
                #endregion
                if (EffData.n_EFFECT_DIRECT == (int)EFFECT_CHANGE.ATTACK_MCRIT)
                {
                    // MCRIT always resets to one player and extend 100. WSCRIT with several
                    // targets widens extend by (n_EXTEND - 100) per target, clamped at 0; with a
                    // single target it leaves the earlier value.
                    Buff.m_nPlayerNum = 1;
                    Buff.m_nExtend = 100;
                }
                else if (EffData.n_EFFECT_DIRECT == (int)EFFECT_CHANGE.ATTACK_WSCRIT)
                {
                    if (Buff.m_nPlayerNum > 1)
                    {
                        int nfinal = ((EffData.n_EXTEND - 100) * Buff.m_nPlayerNum) + 100;
                        if (nfinal <= 0) nfinal = 0;
                        Buff.m_nExtend = nfinal;
                    }
                }
                // The damage is passed as a negative HP change, and a positive return triggers the
                // weak-point check with the crit flag.
                nHp = Singleton<DnmFightModule>.Instance.HP_PH_DT(Buff, -nCalTargetWS, true, nHitTypeShowFx, nHitIdx);

                //crit weak cal
                if (nHp > 0)
                    Singleton<DnmFightModule>.Instance.CheckIfWeak(TargetCre.ID, nCrit);
                
            }
            break;
            case (int)EFFECT_CHANGE.ATTACK_MGC:
            case (int)EFFECT_CHANGE.ATTACK_WS:
            {
                // On a crit, the attack is multiplied by the caster's value at index 8 read as a
                // percent, so 150 gives 1.5. A value of 0 or below leaves the attack unchanged.
                int nCrit = Buff.m_bCritical == true ? 1 : 0;
                int nData = DnmFightModule.CalATK(Sourcecre, TargetCre, nCrit, false);
                if(nCrit == 1)
                {
                    int nCriDamage = Sourcecre.GetEffIntValue(8);
                    float cal = (float)nCriDamage*0.01f;
                    if (cal <= 0f) cal = 1f;
                    nData = (int)((float)nData * cal);//暫定公式
                }
                int nCalAtkMgc = (int)((float)nData * (EffData.f_EFFECT_VALUE_X + fJobScale));
                int nValueMgc = System.Math.Abs(nCalAtkMgc + EffData.n_EFFECT_VALUE_Y);
                if (nValueMgc < 0) nValueMgc = 1;
                if (EffData.n_EFFECT_DIRECT == (int)EFFECT_CHANGE.ATTACK_MGC)
                {
                    Buff.m_nPlayerNum = 1;
                    Buff.m_nExtend = 100;
                }
                else if (EffData.n_EFFECT_DIRECT == (int)EFFECT_CHANGE.ATTACK_WS)
                {
                    if (Buff.m_nPlayerNum > 1)
                    {
                        int nfinal = ((EffData.n_EXTEND - 100) * Buff.m_nPlayerNum) + 100;
                        if (nfinal <= 0) nfinal = 0;
                        Buff.m_nExtend = nfinal;
                    }
                }
                // Kind 2 (ATTACK_MGC) heals, as DoEffect notes (2-heal); ATTACK_WS deals weapon damage.
                if (EffData.n_EFFECT_DIRECT == (int)EFFECT_CHANGE.ATTACK_MGC)
                    nHp = Singleton<DnmFightModule>.Instance.RECOVER(Buff, nValueMgc, true, 1);
                else
                    nHp = Singleton<DnmFightModule>.Instance.HP_PH_DT(Buff, -nValueMgc, true, 1, 1);
            }
            break;
            case (int)EFFECT_CHANGE.ATTACK_MAXHPATCK:
            {
                // Uses CalATK with 3 as its crit argument, then applies the usual multiplier plus
                // Y, made positive, and deals it as one hit with extend 100.
                int nCalAtkMxHp = (int)((float)DnmFightModule.CalATK(Sourcecre, TargetCre, 3, true) * (EffData.f_EFFECT_VALUE_X + fJobScale));
                int nValueMxHp = System.Math.Abs(nCalAtkMxHp + EffData.n_EFFECT_VALUE_Y);
                if (nValueMxHp < 0) nValueMxHp = 1;//扣血不低於1點
                Buff.m_nPlayerNum = 1;
                Buff.m_nExtend = 100;
                nHp = Singleton<DnmFightModule>.Instance.HP_PH_DT(Buff, -nValueMxHp, true, 1, 1);
            }
            break;
            case (int)EFFECT_CHANGE.ATTACK_MAXHPCUT:
            {
                // Damage is a share of the target's max HP: 2000 max HP with X 0.1 and Y 50 deals
                // 250.
                int nValueMxHp = (int)((float)TargetCre.MaxHP * (EffData.f_EFFECT_VALUE_X + fJobScale));
                int nSumHp = System.Math.Abs(nValueMxHp + EffData.n_EFFECT_VALUE_Y);
                if (nSumHp < 0) nSumHp = 1;//扣血不低於1點
                Buff.m_nPlayerNum = 1;
                Buff.m_nExtend = 100;
                nHp = Singleton<DnmFightModule>.Instance.HP_PH_DT(Buff, -nSumHp, true, 1, 1);
            }
            break;
            case (int)EFFECT_CHANGE.BUFF_MAXHP:
            {
                // Same formula as the max-HP cut, but passed to RECOVER as healing.
                int nValueMxHp = (int)((float)TargetCre.MaxHP * (EffData.f_EFFECT_VALUE_X + fJobScale));
                int nAdd = System.Math.Abs(nValueMxHp + EffData.n_EFFECT_VALUE_Y);
                if (nAdd < 0) nAdd = 1;//回復不低於1點
                Buff.m_nPlayerNum = 1;
                Buff.m_nExtend = 100;
                nHp = Singleton<DnmFightModule>.Instance.RECOVER(Buff, nAdd, true, 1);//一次性技能buff
            }
            break;

            case (int)EFFECT_CHANGE.PROBABILITY:
            {
                // Active skills cannot chain a trigger this way. Otherwise Y names an
                // ABILITY_TRIGGERED row, and GetTriggerCondition rolls it and returns the skill to
                // launch, or 0.
                if (Buff.m_SkillData.n_SKILL_TYPE == (int)EFFECTTYPE.ACTIVE)
                {
                    return 0;
                }

                int nID = EffData.n_EFFECT_VALUE_Y;
                int nCalAbility = GetTriggerCondition(Buff, nID, EventTrigger.eFromOnceEff);
                SKILL_DATA stSkillData = DnmAI.DnmAIModule.LoadSkillData(nCalAbility);
                if (stSkillData == null) return 0;
                // Only ACTIVE skills that are not cooling down for the caster are launched.
                if (stSkillData.n_SKILL_TYPE != (int)EFFECTTYPE.ACTIVE) return 0;

                bool bCoolDown = Sourcecre.m_SkillCD.IsCDing(stSkillData.n_COOLDOWN);
                if (bCoolDown) return 0;
                bool bFx = true;
                // The skill is applied at once through AddBuff and put on cooldown here when the
                // caster already has a triggered skill recorded in m_nTrgActSkillId, or when its
                // PERFORMANCE row is missing or has no cast-out entry. Otherwise it is cast
                // through UseSlotSkill and its id is recorded, which sends later triggers down the
                // AddBuff path.
                if (Sourcecre.m_BuffSet.m_nTrgActSkillId > 0) bFx = false;//技能正在施放中 避免播FX
                // Sets the caster's m_TrgActorID to the buff's source id, which the 0x80 target
                // bit matches. Add resets the caster's value to 0 at the end of each cast.
                Sourcecre.m_BuffSet.m_TrgActorID = Buff.m_SourceID;//複寫技能施放者為 技能對象的角色ID
                PERFORMANCE p = ConstDataReader.Instance.GetRowByFullID<PERFORMANCE>(stSkillData.n_FX);
                if (p == null) { bFx = false; }
                else if (ComMethod.StrIsNullCheck(p.s_CASTOUT)) { bFx = false; }
                if (bFx)
                {
                    //施放戰技
                    DnmAI.DnmAIModule.Instance.UseSlotSkill(Sourcecre.ID, stSkillData);
                    Sourcecre.m_BuffSet.m_nTrgActSkillId = stSkillData.n_ID;
                }
                else 
                {
                    DnmAI.DnmAIModule.Instance.AddBuff(Sourcecre, stSkillData, ActorCommandType.Buff, null, Buff.m_SourceID);//這可以馬上作用　技能效果
                    DnmFightModule.DoCoolDown(Sourcecre.ID, stSkillData.n_COOLDOWN);
                }

                break;
            }
            case (int)EFFECT_CHANGE.MOVE_TELEPORT:
            {
                // The destination is the caster for setskill, or the caster's locked target for
                // SKILL (a random enemy is picked if none is locked). For other targetings it is
                // the buffed creature's own target. AIlockskill instead uses the caster AI's
                // attack position.
                Creature.CCreature SkillCreTarget = null;
                if (Buff.m_SkillData.n_TARGETING == (int)TARGETINGTYPE.setskill)//給自己繼續用技能
                {
                    SkillCreTarget = Sourcecre;
                }
                else if (Buff.m_SkillData.n_TARGETING == (int)TARGETINGTYPE.SKILL)//技能鎖定
                {
                    DnmAI.DnmAIStateMachine TarAISouce = DnmAI.DnmAIModule.Instance.GetAIMachine(Sourcecre.ID);
                    if (TarAISouce == null) return 0;
                    if (TarAISouce.TargetCreature == null)
                    {
                        AI_Act_RandomEnemy act = new AI_Act_RandomEnemy();
                        act.Action(IntPtr.Zero, Sourcecre.ID);
                        if (TarAISouce.TargetCreature == null) return 0;
                    }
                    SkillCreTarget = TarAISouce.TargetCreature;
                }
                else //對對方使用
                {
                    SkillCreTarget = TarAI.TargetCreature;
                }

                Vector3 vTarget = new Vector3();
                if (Buff.m_SkillData.n_TARGETING == (int)TARGETINGTYPE.AIlockskill)//自身屬性AI
                {
                    DnmAI.DnmAIStateMachine TarAITeleport = DnmAI.DnmAIModule.Instance.GetAIMachine(Sourcecre.ID);
                    if (TarAITeleport == null) return 0;
                    vTarget = TarAITeleport.m_vAtkPos;
                }
                else
                {
                    if (SkillCreTarget == null) return 0;//攻擊對象不存在
                    DnmAI.DnmAIStateMachine TarAISkill = DnmAI.DnmAIModule.Instance.GetAIMachine(SkillCreTarget.ID);
                    if (TarAISkill == null) return 0;
                    if (TarAISkill.m_Behaviour == null) return 0;
                    vTarget = TarAISkill.CurPos;
                }

                // The buffed creature moves three quarters of the way: starting at (0,0,0) toward
                // (8,0,0), it lands at (6,0,0) through a Teleport command.
                Vector3 vDirTmp = vTarget - TarAI.CurPos;
                vTarget = TarAI.CurPos + (vDirTmp * 0.75f);
                TeleportCommand TeleCmd = new TeleportCommand();
                TeleCmd.commandType = ActorCommandType.Teleport;
                TeleCmd.m_vPos = vTarget;
                TarAI.m_Behaviour.DoCmd(TeleCmd);
            }
            break;
            case (int)EFFECT_CHANGE.ATTACK_HITHP://對方反射
            {

                // The base is the caster's HP change since LastHP, so damage the caster took is
                // turned into damage on the target: 40 lost with X 1.5 and Y 0 deals 60.
                int nValue = Mathf.Abs(Sourcecre.LastHP - Sourcecre.HP);
                int nCalAtkMgc = (int)((float)nValue * (EffData.f_EFFECT_VALUE_X + fJobScale));
                int nSumHp = System.Math.Abs(nCalAtkMgc + EffData.n_EFFECT_VALUE_Y);
                Buff.m_nPlayerNum = 1;
                Buff.m_nExtend = 100;
                nHp = Singleton<DnmFightModule>.Instance.HP_PH_DT(Buff, -nSumHp, true, 1, 1);

            }
            break;
            case (int)EFFECT_CHANGE.BUFF_HITHP:
            {
                // Same base as the reflect case, applied to the target as healing.
                int nValue = Mathf.Abs(Sourcecre.LastHP - Sourcecre.HP);
                int nCalAtkMgc = (int)((float)nValue * (EffData.f_EFFECT_VALUE_X + fJobScale));
                int nRecover = System.Math.Abs(nCalAtkMgc + EffData.n_EFFECT_VALUE_Y);
                Buff.m_nPlayerNum = 1;
                Buff.m_nExtend = 100;
                nHp = Singleton<DnmFightModule>.Instance.RECOVER(Buff, nRecover, true, 1);//一次性技能buff
            }
            break;
            case (int)EFFECT_CHANGE.MOB_SUMMON://小怪兵補充
            {
                // Y is the mob id, and X, truncated to int, is the count.
                int nMobId = EffData.n_EFFECT_VALUE_Y;
                int nCall = (int)EffData.f_EFFECT_VALUE_X;
                DnmAI.DnmAIModule.Instance.CallMob(TargetCre.ID, nMobId, nCall);
            }
            break;
            case (int)EFFECT_CHANGE.MOVE_CLONE://副本化
            {
                // Clones of the target are created, and their ids are kept on the buff in
                // m_vDelNotifyID. If no clone is created, the entry counts as skipped and returns
                // 0.
                if (Buff.m_SkillData == null) return 0;
                float fTimeStopP = EffData.f_EFFECT_VALUE_X;
                int nMaxClone = EffData.n_EFFECT_VALUE_Y;
                float fPhysalis = EffData.f_EXTRA_BONUS_X;
                int n_Immortal_Time = EffData.n_EXTEND;
                List<long> listClone = DnmAI.DnmAIModule.Instance.CloneModel(TargetCre.ID, nMaxClone, fTimeStopP, fPhysalis, Buff.m_SkillData.n_EFFECT_AREA_RADIUS);
                if (listClone == null) return 0;
                if (listClone.Count <= 0) return 0;
                #region 時間到 去除 copy
                Buff.m_vDelNotifyID = listClone;
                #endregion
            }
            break;
            case (int)EFFECT_CHANGE.BUFF_DEL:
            {
                // Strips every buff on the target whose eigen equals Y.
                if (TargetCre.m_BuffSet != null)
					TargetCre.m_BuffSet.DelStackBuff(EffData.n_EFFECT_VALUE_Y);
            }
            break;
            case (int)EFFECT_CHANGE.HATE_DOWN:
            {
                // Unless the target's AI is locked on a target, the buff source is written into
                // the target's hate list with the current top entry's SumValue.
                HateData data = TargetCre.GetHateTarget();
                if (data != null)
                {
                    if (TarAI.IsLockTar == true) break;
                    TargetCre.UpdateHateList(Buff.m_SourceID, data.SumValue, 0, 0f);
                }
            }
            break;
            case (int)EFFECT_CHANGE.NOTHING:
            {
            }
            break;
            default: break;
        }
        return 1;
    }
    public static void ShowHitFx(CBuffEffect Buff, DnmAI.DnmAIStateMachine TarAI)
    {
        // A hit FX index of 1 or below plays the first-hit FX; anything higher plays the
        // second-hit FX.
        if (Buff == null || Buff.m_SkillData == null) return;
        if (TarAI == null || TarAI.m_Behaviour == null) return;
        
        if (Buff.m_nHitFxIdx <= 1)
        {
            TarAI.m_Behaviour.ShowHitFx(Buff.m_SkillData.n_FX);
        }
        else
        {
            TarAI.m_Behaviour.ShowHit2Fx(Buff.m_SkillData.n_FX);
        }
    }
    /// <summary>
    /// 持續性效果
    /// </summary>
    public bool KeepEffect(CBuffEffect Buff, EffKeep EffData, ActorCommandType ActorCmdType)
    {
        // Returns true when the entry should be recorded on the buff. It returns false when both
        // values are zero, the target AI or creature is missing, or the eigen is resisted. Cases
        // that reach the end return true whatever their underlying call reported; only BUFF_RESIT
        // and some early exits return otherwise.
        if (Buff == null || EffData == null) return false;
        int nType = EffData.n_EFFECT_KEEP;
        int nValue  = EffData.n_VALUE;
        float fFValue  = EffData.f_VALUE;
        bool bUpdata = false;
        if (nValue == 0 && fFValue == 0) return false;

        DnmAI.DnmAIStateMachine TarAI = DnmAI.DnmAIModule.Instance.GetAIMachine(Buff.m_TargetID);
        if (TarAI == null) return false;
        if (TarAI.m_Behaviour == null) return false;
        Creature.CCreature TargetCre = TarAI.MyCreature;
        if (TargetCre == null) return false;
        bool bResit = false;
        if (TargetCre.m_BuffSet != null && Buff.m_SkillData != null)
        {
            int nRoleType = Buff.m_SkillData.n_EIGEN_BUFF;
            bResit = TargetCre.m_BuffSet.CheckResist(nRoleType);//免疫技能列表 true :免疫
        }
        if (bResit) return false;
        switch (nType)
        {
            #region 狀態變化
            // These types go to KeepAddData with the float value truncated to int, so f_VALUE 7.9
            // adds 7.
            case 1:
            case 2:
            case 3:
            case 7:
            case 9:
            case 10:
            case 11:
                bUpdata = Singleton<DnmFightModule>.Instance.KeepAddData(Buff.m_TargetID, nType, (int)fFValue);
                break;
            #endregion
            case 26://觸發技能
                {
                    // Same trigger flow as OnceEffect's PROBABILITY kind, with n_VALUE naming the
                    // ABILITY_TRIGGERED row, but the buffed target launches the skill and the
                    // cooldown and recorded-skill checks use the target's state.
                    if (Buff.m_SkillData.n_SKILL_TYPE == (int)EFFECTTYPE.ACTIVE) return false;
                    int nSkillId = nValue;
                    int nCalAbility = GetTriggerCondition(Buff, nSkillId, EventTrigger.eFromOnceEff); //從能力到技能，兩個ID關聯的關係
					SKILL_DATA stSkillData =  DnmAI.DnmAIModule.LoadSkillData(nCalAbility);
                    if (stSkillData == null) return false;
                    if (stSkillData.n_SKILL_TYPE != (int)EFFECTTYPE.ACTIVE) return false;

                    bool bCoolDown = TargetCre.m_SkillCD.IsCDing(stSkillData.n_COOLDOWN);
                    if (bCoolDown) return false;
                    bool bFx = true;
                    if (TargetCre.m_BuffSet.m_nTrgActSkillId > 0) bFx = false;//技能正在施放中 避免播FX
                    TargetCre.m_BuffSet.m_TrgActorID = Buff.m_SourceID;//複寫技能施放者為 技能對象的角色ID
                    PERFORMANCE p = ConstDataReader.Instance.GetRowByFullID<PERFORMANCE>(stSkillData.n_FX);
                    if (p == null) { bFx = false; }
                    else if (ComMethod.StrIsNullCheck(p.s_CASTOUT)) { bFx = false; }
                    if (bFx)
                    {
                        //施放戰技
                        DnmAI.DnmAIModule.Instance.UseSlotSkill(TargetCre.ID, stSkillData);
                        TargetCre.m_BuffSet.m_nTrgActSkillId = stSkillData.n_ID;
                    }
                    else 
                    {
                        DnmAI.DnmAIModule.Instance.AddBuff(TargetCre, stSkillData, ActorCommandType.Buff, null, Buff.m_SourceID);//這可以馬上作用　技能效果
                        DnmFightModule.DoCoolDown(TargetCre.ID, stSkillData.n_COOLDOWN);
                    }
                }
                break;
            case (int)EFFECT_STATE.ATTACK_VALUE_PER:
                {
                    int nPer = 0;
                    // KeepAddDataPer returns the applied amount in nPer, which replaces n_VALUE,
                    // so the recorded entry keeps the amount to undo later. The four percent cases
                    // differ only in the index passed.
                    bUpdata = Singleton<DnmFightModule>.Instance.KeepAddDataPer(Buff.m_TargetID, 1, fFValue, out nPer);
                    if (bUpdata)
                    {
                        EffData.n_VALUE = nPer;
                    }
                }
                break;
            case (int)EFFECT_STATE.ATTACK_MGCVALUE_PER:
                {
                    int nPer = 0;
                    bUpdata = Singleton<DnmFightModule>.Instance.KeepAddDataPer(Buff.m_TargetID, 2, fFValue, out nPer);
                    if (bUpdata)
                    {
                        EffData.n_VALUE = nPer;
                    }
                }
                break;
            case (int)EFFECT_STATE.CRIT_VALUE_PER:
                {
                    int nPer = 0;
                    bUpdata = Singleton<DnmFightModule>.Instance.KeepAddDataPer(Buff.m_TargetID, 3, fFValue, out nPer);
                    if (bUpdata)
                    {
                        EffData.n_VALUE = nPer;
                    }
                }
                break;
            case (int)EFFECT_STATE.ATK_BOUNS_PER:
                {
                    int nPer = 0;
                    bUpdata = Singleton<DnmFightModule>.Instance.KeepAddDataPer(Buff.m_TargetID, 8, fFValue, out nPer);
                    if (bUpdata)
                    {
                        EffData.n_VALUE = nPer;
                    }
                }
                break;
            #region 號召三種狀態
            case 12://號召 影響方式為 %
                {
                    // Every ROLE_TYPE value sharing a bit with 15 gets the percentage, except a
                    // value equal to 15 itself. The table's n_VALUE is ignored here.
                    int nRoleSum = 15;
                    nValue = nRoleSum;
                    foreach (ROLE_TYPE typePlanet in Enum.GetValues(typeof(ROLE_TYPE)))
                    {
                        if ((int)typePlanet == nRoleSum) continue;
                        int nRes = nValue & (int)typePlanet;
                        if (nRes > 0)
                        {
                            Singleton<DnmFightModule>.Instance.AddPerValue(Buff.m_TargetID, nType, fFValue, (int)typePlanet);
                        }
                    }
                    bUpdata = true;//效果值無用
                }
                break;
            case 13://號召 減少 影響方式為 %
                {
                    int nRoleSum = 15;
                    nValue = nRoleSum;
                    // Same as case 12 but with the percentage negated, and 15 and the negated
                    // value are written back to the entry.
                    fFValue *= -1f;
                    foreach (ROLE_TYPE typePlanet in Enum.GetValues(typeof(ROLE_TYPE)))
                    {
                        if ((int)typePlanet == nRoleSum) continue;
                        int nRes = nValue & (int)typePlanet;
                        if (nRes > 0)
                        {
                            Singleton<DnmFightModule>.Instance.AddPerValue(Buff.m_TargetID, nType, fFValue, (int)typePlanet);
                        }
                    }
                    bUpdata = true;//效果值無用
                    EffData.n_VALUE = nValue;
                    EffData.f_VALUE = fFValue;
                }
                break;
            case 16://號召派閥
                {
                    // Every MAGIC_AREA value sharing a bit with n_VALUE gets the percentage.
                    foreach (MAGIC_AREA typePlanet in Enum.GetValues(typeof(MAGIC_AREA)))
                    {
                        int nRes = nValue & (int)typePlanet;
                        if (nRes > 0)
                        {
                            Singleton<DnmFightModule>.Instance.AddPerValue(Buff.m_TargetID, nType, fFValue, (int)typePlanet);
                        }
                    }
                    bUpdata = true;//效果值無用
                }
                break;
            case 14:
                {
                    // Like case 12, but the roles come from n_VALUE; a value equal to 15 is still
                    // skipped.
                    int nRoleSum = 15;
                    foreach (ROLE_TYPE typePlanet in Enum.GetValues(typeof(ROLE_TYPE)))
                    {
                        if ((int)typePlanet == nRoleSum) continue;
                        int nRes = nValue & (int)typePlanet;
                        if (nRes > 0)
                        {
                            Singleton<DnmFightModule>.Instance.AddPerValue(Buff.m_TargetID, nType, fFValue, (int)typePlanet);
                        }
                    }
                    bUpdata = true;//效果值無用
                }
                break;
            case 17:
                {
                    // Like case 16, applied to type 17.
                    foreach (MAGIC_AREA typePlanet in Enum.GetValues(typeof(MAGIC_AREA)))
                    {
                        int nRes = nValue & (int)typePlanet;
                        if (nRes > 0)
                        {
                            Singleton<DnmFightModule>.Instance.AddPerValue(Buff.m_TargetID, nType, fFValue, (int)typePlanet);
                        }
                    }
                    bUpdata = true;//效果值無用
                }
                break;
            #endregion
            case (int)EFFECT_STATE.ROLETYPE_MOVE:
                {
                    if (TarAI.m_Behaviour == null) return false;
                    if (TargetCre.m_AddData == null) return false;
                    // n_VALUE is a percent added to movement: 20 adds 0.2 to the stored value, and
                    // the effective result becomes moveSpeed. f_VALUE is scaled by the current
                    // action rate: a rate of 1.0 and -0.3 give a new rate of 0.7, and -0.3 is
                    // written back. A move speed of 0 or below issues a Stop command.
                    float fPrevious = 0f;
                    float fRate = 1f;
                    fPrevious = EffData.n_VALUE * 0.01f;
                    float fData = TargetCre.m_AddData.GetFloat(nType, 0);
                    float fCur = fData + fPrevious;
                    TargetCre.m_AddData.f_SPEED = fCur;
                    fCur = TargetCre.GetEffFloatValue(nType, 0);
                    TarAI.m_Behaviour.moveSpeed = fCur;


                    fRate = TargetCre.GetEffFloatValue(800, 0);
                    fFValue = fRate * fFValue;
                    fRate += fFValue;
                    TargetCre.m_AddData.f_ACT_SPEED += fFValue;
                    TarAI.m_Behaviour.SetAllActSpeed(fRate);
                    EffData.f_VALUE = fFValue;//分界

                    if (fCur <= 0)//有減免速度到0時 命令角色停止
                    {
                        ActorAICommand Cmd = new ActorAICommand();
                        Cmd.commandType = ActorCommandType.Stop;
                        TarAI.m_Behaviour.DoCmd(Cmd);
                    }

                }
                break;
            #region 狀態
            case (int)EFFECT_STATE.BUFF_PPROTECT:
            {
				// The FX result is stored as the weak-buff flag. For targets with a negative id
				// whose FX played, the collider is enabled and raised by 10.
				bool bWeak = Singleton<DnmFightModule>.Instance.ShowEffectFx(Buff.m_TargetID, Buff.m_SkillData.n_FX, FxType.FxContinuous, 1f);		
				TargetCre.m_Attribute.m_bWeakBuff = bWeak;//弱點技能fx播放狀態
				if(bWeak && Buff.m_TargetID < 0) //Npc
				{
					TarAI.m_Behaviour.ColliderEnable = true;//弱化技能碰撞變大
					TarAI.m_Behaviour.ColliderH += 10;//上升高度
				}
            }
            break;
            case (int)EFFECT_STATE.BUFF_DIZZY:
                {
                    // An already dizzy target with a same-eigen buff in this module returns true
                    // at once, so the entry is recorded without a new Dizzy command. Otherwise the
                    // Dizzy command is sent when the FX plays, and join-mob machines get
                    // m_bRunBaseUpdate turned on.
                    if (TargetCre.m_Attribute.m_bDizzy)
                    {
						int nRoleType = Buff.m_SkillData.n_EIGEN_BUFF;
                        bool bBuffStack = FindBuffStack(nRoleType);
                        if (bBuffStack) return true;//update timer
                    }
					bool bFx = Singleton<DnmFightModule>.Instance.ShowEffectFx(Buff.m_TargetID, Buff.m_SkillData.n_FX, FxType.FxContinuous, 0f);
                    if (bFx)
                    {
                        ActorAICommand Cmd = new ActorAICommand();
                        Cmd.commandType = ActorCommandType.Dizzy;
						TarAI.m_Behaviour.DoCmd(Cmd);
                    }
                    TargetCre.m_Attribute.m_bDizzy = true;
					bool bModifyBaseUpdate = false;
					DnmMachineJoinMob State = TarAI as DnmMachineJoinMob;
					if(State != null)
					{
						bModifyBaseUpdate = State.m_bRunBaseUpdate;
						if(!State.m_bRunBaseUpdate)
							State.m_bRunBaseUpdate = true;
					}
                }
                break;
            case (int)EFFECT_STATE.BUFF_SILENT:
                {
                    // n_VALUE picks a bit of the silence mask: 3 sets 1 << 3 = 8. Negative values
                    // are rejected.
                    if (nValue < 0) return false;
                    bool bChk = true;
                    if (bChk) TargetCre.m_Attribute.m_nSilence |= 1 << nValue;
                }
                break;
            case (int)EFFECT_STATE.BUFF_SMALL:
                {
                    // The target's scale tweens over one second to its model rate times the
                    // absolute f_VALUE.
                    float fSize = TargetCre.m_BaseData.f_MODEL_RATE * Mathf.Abs(fFValue);
                    TweenScale component = TweenScale.Begin(TarAI.m_ActorObj, 1f, new Vector3(fSize, fSize, fSize));
                }
                break;
            case (int)EFFECT_STATE.BUFF_RESIT:
                {
                    // Removes from the target every buff whose eigen equals n_VALUE, adds n_VALUE
                    // to its resist list and returns AddResist's result. The buff's own eigen must
                    // be positive for any of this to run.
                    int nSkillId = nValue;
                    if (nSkillId < 0) return false;
                    int nEigen = Buff.m_SkillData.n_EIGEN_BUFF;
                    if (nEigen <= 0) return false;
                    List<long> listBuff = TargetCre.m_BuffSet.GetListForBuffStack(nValue);
                    if (listBuff != null)
                    {
                        for (int i = 0; i < listBuff.Count; i++)
                        {
                            long nBuffId = listBuff[i];
                            CBuffEffect GetBuff = TargetCre.m_BuffSet.Get(nBuffId);
                            if (GetBuff != null) { TargetCre.m_BuffSet.DelEffect(GetBuff); GetBuff = null; }
                            if (TargetCre.m_BuffSet.m_dicBuff != null)
                                TargetCre.m_BuffSet.m_dicBuff.Remove(nBuffId);
                        }
                    }
                    bool bReg = TargetCre.m_BuffSet.AddResist(nValue);
                    return bReg;
                }
            #endregion
            case (int)EFFECT_STATE.ATTACK_AFSTIFF:
                // n_VALUE is stored on the target as its miss count, clamped at 0.
                int nMissTimes = nValue;
                if (nMissTimes < 0)
                    nMissTimes = 0;
                if(TargetCre.m_BuffSet != null)
                    TargetCre.m_BuffSet.m_nMissAtkTimes = nMissTimes;
                break;
            case (int)EFFECT_STATE.ATTACK_CDOWN:
                // f_VALUE gives a share of max HP (1000 * 0.1 = 100), but an n_VALUE of 1 or more
                // replaces it. The result is stored under the ATTACK_CDOWN key.
                int nValueCD = 0;
                if (fFValue > 0f)
                {
                    nValueCD = (int)((float)(TargetCre.MaxHP) * fFValue);
                }
                if (nValue >= 1)
                {
                    nValueCD = nValue;
                }
                TargetCre.m_AddData.SetInt((int)EFFECT_STATE.ATTACK_CDOWN, nValueCD);
                break;
            default: break;
        }
        return true;
    }
    /// <summary>
    /// 查詢能力檢查值是否有被技能執行觸發
    /// </summary>
    /// <param name="Buff">觸發條件來源</param>
    /// <param name="nAbilityTriggerd">能力檢查值</param>
    /// <param name="EventTrg">觸發條件類型</param>
    /// <returns></returns>
    public static int GetTriggerCondition(CBuffEffect Buff, int nAbilityTriggerd, EventTrigger EventTrg)
    { 
        // Returns the row's n_SKILL_TRIGGERED when the conditions pass and the roll succeeds, else
        // 0. EventTrg must share a bit with n_EVENT_TRIGGER. When bit 1 is not set, the source
        // creature's RoleType and MagicArea and the buff skill's school and group must match
        // whichever of those fields are positive.
        if (Buff == null) return 0;
        if (nAbilityTriggerd <= 0) return 0;
        ABILITY_TRIGGERED table = ConstDataUtil.GetRowData<ABILITY_TRIGGERED>(nAbilityTriggerd);
        if (table == null) return 0;
        //EVENT_TRIGGER_TYPE:0-無,1-攻擊,2-施放,3-攻擊或施放

        int nTriggerType = table.n_EVENT_TRIGGER;
        if ((nTriggerType & (int)EventTrg) <= 0) return 0;//施放地點由EventTrg來限制
        if ((nTriggerType & 1) <= 0)
        {
            int nJob = table.n_JOB_TRIGGER;
            int nMagicArea = table.n_MAGICAREA_TRIGGER;
            int nSchool = table.n_SCHOOL_TRIGGER;
            int nSkillTrg = table.n_SKILL_TRIGGERED;
            int nSkillType = table.n_SKILLTYPE_TRIGGER;
            // n_SKILLTYPE_TRIGGER is not part of this sum, so the group test runs only when at
            // least one of the other four fields is positive.
            int nRes = nJob | nMagicArea | nSchool | nSkillTrg;
            if (nRes > 0)
            {
                Creature.CCreature TarCre = DnmAI.DnmAIModule.Instance.GetCreature(Buff.m_SourceID);
                if (TarCre == null) return 0;
                if (nJob > 0 && (TarCre.RoleType & nJob) <= 0) return 0;
                if (nMagicArea > 0 && (TarCre.MagicArea & nMagicArea) <= 0) return 0;
                if (nSchool > 0)
                {
                    if (Buff.m_SkillData == null) return 0;
                    if ((Buff.m_SkillData.n_SCHOOL & nSchool) <= 0) return 0;
                }
                if (nSkillType > 0)
                {
                    if (Buff.m_SkillData == null) return 0;
                    if (Buff.m_SkillData.n_SKILLGROUP != nSkillType) return 0;
                }
            }
        }
        int nProbability = table.n_PROBABILITY;
        int nSkillID = 0;
        // Range(1, 10001) on ints returns 1 to 10000, so n_PROBABILITY counts in hundredths of a
        // percent: 2500 fires 25% of the time, 10000 always, and 0 never.
        int rangeRandomTmp = UnityEngine.Random.Range(1, 10001);
        if (rangeRandomTmp <= nProbability)
        {
            nSkillID = table.n_SKILL_TRIGGERED;
            return nSkillID;
        }
        return nSkillID;
    }

    /// <summary>
    /// 檢查BUFF是否有技能
    /// </summary>
    public List<int> GetTriggerEffSkill()
    {
        //施放技能
        int nAction = 24;
        // Gathers the keys of every buff's m_dicTrgEff, duplicates included, and returns null
        // rather than an empty list when there are none.
        List<int> list = null;
        foreach (var Pair in m_dicBuff)
        {
            CBuffEffect Buff = Pair.Value;
            if (Buff == null) continue;
            if (Buff.m_dicTrgEff == null) continue;
            if (Buff.m_dicTrgEff.Count <= 0) continue;
            if (list == null) list = new List<int>();
            if (list == null) continue;

            foreach (var Pairs in Buff.m_dicTrgEff)
            {
                list.Add(Pairs.Key);
            }
        }
        if (list != null && list.Count > 0) return list;
        return null;
    }
    #endregion
    #endregion
    /// <summary>
    /// Maps CheckSkillCondition's early-failure codes to display text; any other code, including
    /// the rectangle failures and positive codes, gives an empty string.
    /// </summary>
    public static string SkillRes(int nRes)
    {
        string szRes = string.Empty;
        switch (nRes)
        {
            case -101: szRes = "找不到施法者(MyCre = null)"; break;
            case -102: szRes = "空的技能資料(SkillData = null)"; break;
            case -103: szRes = "施法者限定類型[職業]不符"; break;
            case -104: szRes = "施法者AI = null"; break;
            case -105: szRes = "請指定作用對象(目標)"; break;
            default: break;
        }
        return szRes;
    }
    /// <summary>
    /// Logs each stored buff's key followed by the buff's own dump. m_nMissAtkTimes belongs to the
    /// module, so the same value repeats for every buff.
    /// </summary>
    private void ShowBuffData()
    {
        Debug.Log("<color=red>Start show buff data.</color>");
        foreach (KeyValuePair<long, CBuffEffect> Pair in m_dicBuff)
        {
            if (Pair.Value == null) continue;
            Debug.Log("<color=green>ActorID=" + Pair.Key.ToString() + "</color>");
            Debug.Log("<color=green>m_nMissAtkTimes=" + m_nMissAtkTimes.ToString() + "</color>");
            Pair.Value.ShowBuffEffectData();
        }
    }
}

/*
 * Drives one attack by an AI creature. Init caches the machine, clears the cached targets and
 * marks the creature as fighting, and Start resets both timers. Run ticks the timers each frame,
 * waits during a cut-in or while a command is out, and otherwise calls RunAtk. RunAtk picks the
 * prepared skill, ends the state on cooldown, a failed target check or an out-of-range special
 * skill, and otherwise casts at once or starts a timed cast. OnCastEnd sends special skills
 * through CutInController and other skills straight to SkillCastOut. SkillCastOut either sends an
 * assault move that finishes into UseSkill or calls UseSkill directly. UseSkill sends the attack,
 * and OnActPlayFinish, run by that command or the three-second action timer, clears state and
 * follows the AI finish link.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DivinaMProtocol;

namespace DnmAI
{
    class AIStateFight : StateCreator.CState
    {
        //Utility
        private bool m_bSendCommand = false;
        /// <summary>
        /// Times the cast; when it runs out, OnTimeOut calls OnCastEnd. Starting as ended lets the
        /// first RunAtk begin a cast.
        /// </summary>
        private CCountDownTimer m_CastTimer;
        /// <summary>
        /// Three-second fallback that SendSkillCmd arms so OnActPlayFinish runs even if the attack
        /// command never reports back; it starts stopped.
        /// </summary>
        private CCountDownTimer m_ActTimer;
        private DnmAIStateMachine m_DnmMachine;
        /// <summary>
        /// Reused by every SendSkillCmd and handed to the attack command as TargetList; it holds at
        /// most one entry.
        /// </summary>
        private List<stNormalAtkInfo> m_AtkList;
        /// <summary>
        /// Filled by CBuffModule.CheckSkillCondition only while empty, so the targets are checked
        /// once per Init.
        /// </summary>
        private List<long> m_TarList;
        /// <summary>
        /// Skill preview shape with four vertices, filled by the target check and passed on to the
        /// casting command.
        /// </summary>
        private SkillPreviewRenderer.InitialInput m_PreviewData;

        public AIStateFight()
        {
            m_CastTimer = new CCountDownTimer(0.0f);
            m_CastTimer.IsEnd = true;

            m_ActTimer = new CCountDownTimer(3.0f);
            m_ActTimer.IsStop = true;
            m_AtkList = new List<stNormalAtkInfo>();
            m_TarList = new List<long>();
            m_PreviewData = new SkillPreviewRenderer.InitialInput();
            m_PreviewData.Vertices = new Vector3[4];
            m_PreviewData.IsPlay = false;
        }

        override public int StateID
        {
            get { return (int)EAI_STATE.e_Fight; }
            set { m_nStateID = value; }
        }

        // 1:準備 Creature.cs
        public override bool Init()
        {
            Status = StateStatus.e_PREPARE;
            m_DnmMachine = (DnmAIStateMachine)Machine;
            m_TarList.Clear();
            if (m_DnmMachine == null || m_DnmMachine.m_Behaviour == null)
                return false;

            long nActorID = m_DnmMachine.m_Behaviour.ActorID;
            Creature.CCreature oCre = m_DnmMachine.GetCreature(nActorID);
            if (oCre == null)
            {
                return false;
            }

            // Marks the creature as fighting as soon as the state is set up.
            oCre.m_Attribute.m_bFighting = true;
            return true;
        }

        public override bool Prepare()
        {
            ///Runnable時才會執行 Run()
            Status = StateStatus.e_START;
            return true;
        }

        public override void Start()
        {
            Status = StateStatus.e_RUN;

            // CD設一次
            m_CastTimer.m_fSecTotal = 0f;
            // Reset and then forced to ended, so the next RunAtk treats the cast timer as idle and
            // starts a fresh cast.
            m_CastTimer.Reset();
            m_CastTimer.IsEnd = true;

            // 攻擊timer設0次
            m_ActTimer.m_fSecTotal = 3f;
            m_ActTimer.Reset();
            // Reloaded to three seconds but kept stopped until SendSkillCmd arms it.
            m_ActTimer.IsStop = true;
        }

        public override void Run()
        {
            if (m_DnmMachine == null)
            {
                Status = StateStatus.e_END;
                return;
            }

            // Both timers tick before the cut-in and pending-command checks, so a running cast or
            // the action fallback can still fire while Run waits.
            m_CastTimer.Update();
            m_ActTimer.Update();

            if (Singleton<CutInController>.Instance.IsPlay) return;

            // 傳送Actor送移動指令
            if (m_bSendCommand)
                return;

            bool isSend = false;
            // RunAtk also returns true while a timed cast is running, so Run stops calling it
            // until OnActPlayFinish clears the flag.
            isSend = RunAtk();
            if (isSend) // 送出後設Flag
            {
                m_bSendCommand = true;
            }
        }

        public bool RunAtk()
        {
            if(m_DnmMachine.MyCreature.PrepareSkill == null)
            {
                // With no prepared skill, the normal skill is used.
                m_DnmMachine.MyCreature.PrepareSkill = m_DnmMachine.MyCreature.GetNormalSkill();
            }

            SKILL_DATA oSkillDat = m_DnmMachine.MyCreature.PrepareSkill;
            if (oSkillDat == null)
                return false;

            int nCoolDown = oSkillDat.n_COOLDOWN;
            // On cooldown the state ends. Unless the AI command is e_Skill, the current AI's fail
            // link is followed.
            bool bCDing = m_DnmMachine.MyCreature.m_SkillCD.IsCDing(nCoolDown);
            if (bCDing)
            {
                if (m_DnmMachine.m_CurAI != null)
                {
                    if (m_DnmMachine.m_nAICmd != (int)ASCommand.e_Skill)
                    {
                        m_DnmMachine.ChangeAI(m_DnmMachine.m_CurAI.n_LINK, AI_LINK.e_Fail);
                    }
                }
                Status = StateStatus.e_END;
                return false;
            }

            // 設FaceDir
            AIStateBaseFindTarget.SetFaceDir(m_DnmMachine.MyCreatureID, m_DnmMachine.TrgCreatureID);
            if (m_TarList.Count <= 0)
            {
                int nRes;
                // nRes is the check's result code, and a negative value means the skill cannot be
                // cast. An empty list with a non-negative nRes skips this block and carries on,
                // and SendSkillCmd then falls back to the machine's target.
                m_TarList = CBuffModule.CheckSkillCondition(m_DnmMachine.MyCreature, oSkillDat, null, out nRes, m_PreviewData);
                // 無人施放
                if (m_TarList.Count <= 0 || nRes < 0)
                {
                    if(nRes < 0)
                    {
                        // The failure reason is shown only for the focused actor; the label's
                        // tweens are restarted by message, and a missing receiver is tolerated.
                        if (m_DnmMachine.MyCreatureID == Singleton<BattleUIController>.Instance.FocusActorID)
                        {
                            Singleton<DnmAIModule>.Instance.m_LabelLog.text = string.Format("技能施放前檢查 nRes = {0}", CBuffModule.SkillRes(nRes));
                            Singleton<DnmAIModule>.Instance.m_LabelLog.gameObject.SendMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
                            Singleton<DnmAIModule>.Instance.m_LabelLog.gameObject.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
                        }

                        if (m_DnmMachine.m_CurAI != null)
                        {
                            if (m_DnmMachine.m_nAICmd != (int)ASCommand.e_Skill)
                            {
                                m_DnmMachine.ChangeAI(m_DnmMachine.m_CurAI.n_LINK, AI_LINK.e_Fail);
                            }
                        }

                        if (oSkillDat.n_SKILL_TYPE == (int)SkillType.ActionSkill)
                        { 
                            // A failed action skill reverts to the normal skill, so the next
                            // attempt does not retry it.
                            m_DnmMachine.MyCreature.PrepareSkill = m_DnmMachine.MyCreature.GetNormalSkill();
                        }

                        Status = StateStatus.e_END;
                        return false;
                    }
                }
            }

            if (m_DnmMachine.MyCreature.PrepareSkill.n_SKILL_TYPE == (int)SkillType.SpecialSkill)
            {
                // 大絕在範圍內才打   
                Vector3 vAtkPos = new Vector3(m_DnmMachine.m_vAtkPos.x, 0, m_DnmMachine.m_vAtkPos.z);
                Vector3 vCurPos = new Vector3(m_DnmMachine.CurPosX, 0, m_DnmMachine.CurPosZ);
                // Distance uses only x and z, compared as truncated squares. Example: AtkDis 5
                // gives 25; an offset of (3,4) gives 25 and is in range; (4,4) gives 32 and ends
                // the state.
                int nSqrDis = (int)Vector3.SqrMagnitude(vAtkPos - vCurPos);
                int nAtkDis = m_DnmMachine.MyCreature.AtkDis;
                int nSqrAtkDis = nAtkDis * nAtkDis;
                if (nSqrAtkDis < nSqrDis)
                {
                    Status = StateStatus.e_END;
                    return false;
                }
            }

            if (m_CastTimer.IsEnd == true)
            {
                // A new cast starts only after the previous one ended. A cast time of zero or less
                // calls OnCastEnd at once; otherwise the creature is flagged as casting, the timer
                // is armed and a casting command shows the skill FX and preview.
                m_CastTimer.m_fSecTotal = m_DnmMachine.MyCreature.PrepareSkill.f_TIME_CASTING;
                if (m_CastTimer.m_fSecTotal <= 0.0f)
                {
                    OnCastEnd();
                }
                else
                {
                    m_DnmMachine.MyCreature.Casting = true;
                    m_CastTimer.Reset();
                    m_CastTimer.OnTimeOut = OnCastEnd;
                    ActorCastingCommand kCmd = new ActorCastingCommand();
                    kCmd.commandType = ActorCommandType.Casting;
                    kCmd.FX = oSkillDat.n_FX;
                    kCmd.PreviewData = m_PreviewData;
                    m_DnmMachine.m_Behaviour.DoCmd(kCmd);                    
                }
            }
            return true;
        }

        public void OnCastEnd()
        {
            if (m_DnmMachine.MyCreature == null || m_DnmMachine.MyCreature.m_Attribute == null)
            { 
                return; 
            }

            if (m_DnmMachine.m_Behaviour == null)
                return;
            bool isRemoved = m_DnmMachine.m_Behaviour.RemoveCastingFx();

            // Read before clearing, so a timed cast can still trigger the cut-in after the command
            // flag is set.
            bool bWasCasting = m_DnmMachine.MyCreature.Casting;
            m_DnmMachine.MyCreature.Casting = false;
            SKILL_DATA oSkillDat = m_DnmMachine.MyCreature.PrepareSkill;
            if (oSkillDat == null)
            {
                return;
            }
            
            // 大絕技要進入cutin
            if (m_DnmMachine.MyCreature.PrepareSkill.n_SKILL_TYPE == (int)SkillType.SpecialSkill)
            {
                // The cut-in, cooldown and cost display fire while no command is marked sent, or
                // when a timed cast ends, so they happen once per cast.
                if(m_bSendCommand == false || bWasCasting)
                {
                    // The cut-in is given SkillCastOut as its callback, so the attack goes out
                    // only after the cut-in finishes; the cooldown and skill cost are applied
                    // here.
                    Singleton<CutInController>.Instance.StartCutIn(m_DnmMachine.MyCreature, SkillCastOut);
                    DnmFightModule.DoCoolDown(m_DnmMachine.MyCreatureID, m_DnmMachine.MyCreature.PrepareSkill.n_COOLDOWN);
                    Singleton<BattleUIController>.Instance.UpdateSpSkillUIAfterUse(m_DnmMachine.MyCreatureID, m_DnmMachine.MyCreature.PrepareSkill.n_COST);    // 更新大絕技能的耗費量顯示
                }
            }
            else
            { 
                // 發送ActorCommand.NormalAttack
                SkillCastOut();
            }
        }

        // 發送攻擊
        public void SkillCastOut()
        {
            if (m_DnmMachine.MyCreature == null || m_DnmMachine.MyCreature.m_Attribute == null)
            {
                return;
            }

            SKILL_DATA oSkillDat = m_DnmMachine.MyCreature.PrepareSkill;
            if (oSkillDat == null)
            {
                return;
            }

            // True means an assault move was sent with UseSkill as its OnFinish, so calling
            // UseSkill here as well would attack twice.
            bool bExFx = DoExActorCmd(oSkillDat);
            if (bExFx)
            {
                return;
            }
            UseSkill();
        }

        /// <summary>
        /// Actor特殊動作
        /// </summary>
        /// <returns>True退出技能UseSkill</returns>
        public bool DoExActorCmd(SKILL_DATA SkillData)
        {
            if (SkillData == null)
                return false;
            if (m_DnmMachine == null)
                return false;
            if (m_DnmMachine.m_Behaviour == null)
                return false;

            // Only skills with bit value 4 set in n_TARGETING move the actor before attacking.
            int targeting = (SkillData.n_TARGETING & 4);
            if (targeting <= 0)
                return false;

            Vector3 srcPos = Vector3.zero;
            if (m_DnmMachine.MyCreatureID < 0)
            {
                // For a negative own ID, the destination is the attack position, or the target's
                // position when the area type is 0; the actor turns toward it unless it is already
                // there. A positive ID always heads for the target.
                srcPos = m_DnmMachine.m_vAtkPos;
                if (SkillData.n_EFFECT_AREA_TYPE == 0)
                {
                    Creature.CCreature oTarCre = m_DnmMachine.TargetCreature;
                    if (oTarCre == null)
                        return false;

                    DnmAIStateMachine oTarMachine = Singleton<DnmAIModule>.Instance.GetAIMachine(oTarCre.ID);
                    if (oTarMachine == null)
                        return false;

                    srcPos = oTarMachine.CurPos;
                }

                if (srcPos - m_DnmMachine.CurPos != Vector3.zero)
                {
                    m_DnmMachine.m_Behaviour.CachedTransform.localRotation = Math3d.LookAtDir(srcPos, m_DnmMachine.CurPos);
                }
            }
            else
            {
                Creature.CCreature oTarCre = m_DnmMachine.TargetCreature;
                if (oTarCre == null)
                {
                    return false;
                }

                DnmAIStateMachine oTarMachine = Singleton<DnmAIModule>.Instance.GetAIMachine(oTarCre.ID);
                if (oTarMachine == null)
                {
                    return false;
                }

                srcPos = oTarMachine.CurPos;
            }            

            Vector3 holderPos = Vector3.zero;
            Vector3 vDir = srcPos - m_DnmMachine.CurPos;
            float fDis = Vector3.Magnitude(vDir);
            // A zero distance is treated as 1, so the division below stays finite.
            if (fDis == 0f)
                fDis = 1f;

            if (SkillData.n_EFFECT_AREA_TYPE == (int)SkillRule.SELECT_RANGE.IS_RANGE)
            {
                // Range skills move n_MODIFY_RANGE along the direction. Example: a target 10 away
                // with range 4 gives scale 0.4, a 4-unit step. The step is cut at the game-side
                // crossing and cancelled if it leaves the viewport.
                float fScale = SkillData.n_MODIFY_RANGE / fDis;
                vDir.Scale(new Vector3(fScale, fScale, fScale));

                holderPos = m_DnmMachine.CurPos + vDir;
                Vector3 vCrossPt = Vector3.zero;
                bool bCross = Actor3DBehaviour.CalGameSideCrossPt(m_DnmMachine.CurPos, holderPos, out vCrossPt);
                if (bCross)
                {
                    holderPos = vCrossPt;
                }

                if (Actor3DBehaviour.CheckInViewPort(holderPos) == false)
                {
                    holderPos = m_DnmMachine.CurPos;
                }
            }
            else if (SkillData.n_EFFECT_AREA_TYPE == (int)SkillRule.SELECT_RANGE.SINGLE_TARGET)
            {
                // Example: a target 10 units away puts the stop point 9.5 units along, just in
                // front of it.
                vDir *= 0.95f;   // 移動目標到到目標面前
                holderPos = m_DnmMachine.CurPos + vDir;
            }

            fDis = Vector3.Magnitude(holderPos - m_DnmMachine.CurPos);            

            AssultCommand kCmdAssult = new AssultCommand();
            kCmdAssult.commandType = ActorCommandType.Assult;
            kCmdAssult.targetPosition = new Vector2(holderPos.x, holderPos.z);
            // Move time is 0.015 seconds per unit, so 9.5 units take about 0.14 seconds.
            kCmdAssult.m_fMoveSec = fDis * 0.015f;
            kCmdAssult.m_nFX = SkillData.n_FX;
            kCmdAssult.m_SkillData = SkillData;
            kCmdAssult.OnFinish = this.UseSkill;
            m_DnmMachine.m_Behaviour.DoCmd(kCmdAssult);
            
            return true;
        }

        // 朝目標頭上加血與狀態
        public void UseSkill()
        {
            // DEFAULT_DMG is passed as the critical value. A false result ends the state, although
            // SendSkillCmd only returns false for a null attacker.
            bool bRes = SendSkillCmd((int)FightResultType.DEFAULT_DMG, m_DnmMachine.MyCreature, m_DnmMachine.TargetCreature);
            if (bRes == false)
            {
                Status = StateStatus.e_END;
            }
        }

        public bool SendSkillCmd(int nCritical, Creature.CCreature MyCre, Creature.CCreature TarCre)
        {
            if (MyCre == null)
                return false;

            // With no cached targets, the given target is added, so the loop has an ID to use.
            int nNum = m_TarList.Count;
            if (nNum <= 0)
            {
                if (TarCre != null)
                {
                    Debug.Log("SendSkillCmd nNum <= 0");
                    m_TarList.Add(TarCre.ID);
                }
                nNum = m_TarList.Count;
            }

            m_AtkList.Clear();

            // 只計算一個目標結果
            for (int i = 0; i < nNum; ++i )
            {
                // IDs of 0 are skipped.
                long nTarID = m_TarList[i];
                if (nTarID == 0)
                {
                    continue;
                }

                stNormalAtkInfo oNormalAttack;
                oNormalAttack = new stNormalAtkInfo();
                oNormalAttack.TargetID = nTarID;

                // 命中/暴擊判定
                oNormalAttack.nAllHp = 0;
                oNormalAttack.nCritical = nCritical;
                m_AtkList.Add(oNormalAttack);
                break;
            }

            // 硬直單位行為 指令完成後呼叫OnActPlayFinish
            m_DnmMachine.m_SendAtkCmd = null;
            // Stored on the machine so OnActPlayFinish and End can read it. Its SkillData is
            // loaded from the prepared skill ID plus 300000, and Critical is true only when CalCRI
            // returns 1.
            m_DnmMachine.m_SendAtkCmd = new ActorAtkCommand();
            m_DnmMachine.m_SendAtkCmd.SourceID = MyCre.ID;
            m_DnmMachine.m_SendAtkCmd.FX = MyCre.m_Attribute.m_PrepareSkill.n_FX;
            m_DnmMachine.m_SendAtkCmd.commandType = ActorCommandType.NormalAttack;

            m_DnmMachine.m_SendAtkCmd.OnFinish = OnActPlayFinish;
            m_DnmMachine.m_SendAtkCmd.TargetList = m_AtkList;
            m_DnmMachine.m_SendAtkCmd.CmdID = m_DnmMachine.m_nSendCmdId;
            m_DnmMachine.m_SendAtkCmd.SourcePos = m_DnmMachine.CurPos;
            m_DnmMachine.m_SendAtkCmd.MyTarID = TarCre == null ? 0 : TarCre.ID;
            m_DnmMachine.m_SendAtkCmd.SkillData = DnmAIModule.LoadSkillData(MyCre.m_Attribute.m_PrepareSkill.n_ID + 300000);
            m_DnmMachine.m_SendAtkCmd.Critical = (DnmFightModule.CalCRI(MyCre, TarCre) == 1 ? true : false);
            
            m_DnmMachine.m_Behaviour.DoCmd(m_DnmMachine.m_SendAtkCmd);

            // The three-second fallback is armed with the same OnActPlayFinish callback as the
            // command.
            if (m_ActTimer != null)
            {
                m_ActTimer.m_fSecTotal = 3f;
                m_ActTimer.Reset();
                m_ActTimer.OnTimeOut = OnActPlayFinish;
            }
            
            return true;
        }

        public void OnActPlayFinish()
        {
            // Clearing the flag lets Run attack again if the state runs once more.
            m_bSendCommand = false;
            Status = StateStatus.e_END;
            if (m_DnmMachine.MyCreature != null)
            {
                // AI施放技能使用
                if (m_DnmMachine.m_SendAtkCmd != null && m_DnmMachine.m_SendAtkCmd.SkillData != null)
                {
                    // A triggered action skill is cleared once its attack has played.
                    if (m_DnmMachine.MyCreature.m_BuffSet.m_nTrgActSkillId == m_DnmMachine.m_SendAtkCmd.SkillData.n_ID)
                    {
                        m_DnmMachine.MyCreature.m_BuffSet.m_nTrgActSkillId = 0;
                    }
                }

                // 移除被指定描點，這邊清0，在VO_HealAoeDelegate回傳時會指定查詢
                m_DnmMachine.MyCreature.m_BuffSet.m_TrgActorID = 0;
                // 如果發現還在有動作尚未清理，改用普通攻擊
                if (m_DnmMachine.MyCreature.m_BuffSet.m_nTrgActSkillId <= 0)
                {
                    // With no triggered skill pending and the behaviour's m_bUpdateDir set, the
                    // creature goes back to its normal skill.
                    if (m_DnmMachine.m_Behaviour.m_Behaviour.m_bUpdateDir == true)
                    {
                        m_DnmMachine.MyCreature.PrepareSkill = m_DnmMachine.MyCreature.GetNormalSkill();
                    }
                }

                // Player目標根據狀態及計算解除
                if (m_DnmMachine.MyCreatureID > 0)
                {
                    // 非神官
                    if ((m_DnmMachine is DnmMachinePriest) == false)
                    {
                        // 如果是自己，攻擊結束後找下一個需要移動到的目標
                        if (m_DnmMachine.TrgCreatureID == m_DnmMachine.MyCreatureID)
                        {
                            // A player-side non-priest that targeted itself drops the target, so a
                            // new one is looked up.
                            m_DnmMachine.TargetCreature = null;
                        }
                    }
                    // 神官攻擊結束
                    else
                    { 
                    }
                }            
            }

            if (m_DnmMachine.m_CurAI != null)
            {
                // Follows the current AI's finish link unless the AI command is e_Skill.
                if (m_DnmMachine.m_nAICmd != (int)ASCommand.e_Skill)
                {
                    m_DnmMachine.ChangeAI(m_DnmMachine.m_CurAI.n_LINK_FINISH, AI_LINK.e_Finish);
                }
            }
        }

        public override void End()
        {
            if (m_DnmMachine == null)
            {
                m_bSendCommand = false;
                Debug.Log(string.Format("AIStateFight.End() m_DnmMachine == null"));
                return;        
            }

            // While the ATK0 animation is playing, End marks a command as sent and returns without
            // moving to the next state.
            if(m_DnmMachine != null && m_DnmMachine.m_Behaviour != null && m_DnmMachine.m_Behaviour.AnimationIsPlayIng(ActorAnimation.ATK0))
            {
                m_bSendCommand = true;
                return;
            }

            // A cast still running is cancelled and its FX removed; with no prepared skill it
            // returns before the transition.
            if (m_DnmMachine.MyCreature.Casting)
            {
                m_DnmMachine.MyCreature.Casting = false;
                SKILL_DATA oSkillDat = m_DnmMachine.MyCreature.PrepareSkill;
                if (oSkillDat == null)
                {
                    return;
                }

                bool isRemoved = m_DnmMachine.m_Behaviour.RemoveCastingFx();
            }

            // The attack command is dropped and the flag cleared before moving on to the next
            // state.
            m_DnmMachine.m_SendAtkCmd = null;
            m_bSendCommand = false;

            ToNextState(m_sNextState);
        }

    } //class AIStateFight
} //namespace DnmAI

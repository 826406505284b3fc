/*
 * Walks a joining mob onto the field after a countdown. Init builds the born timer from the
 * creature's WaitBornSec. Notify 1 for the creature's team starts the count, and notify 2 ends it
 * at once. Once the timer has ended, each Run zeroes the wait, adds the creature to the shared
 * creature pool and sends a move to X 15 at the current Z. The state ends once X is at or below
 * 15. End logs when X is still past 15 or no next state is set.
 */
using UnityEngine;
using DnmAI;

namespace DnmAI
{
    class AIStateStartMoveJoin : AIStateStart
    {
        private CCountDownTimer m_BornTimer = null;                 //creature出生倒计时

        private DnmMachineJoinMob m_DnmMachineJoinMob = null;

        private bool m_bEnableUpdate = false;
        private bool m_bAddPool = false;

        public override bool Init()
        {
            m_bEnableUpdate = false;
            m_bAddPool = false;

            Status = StateStatus.e_PREPARE;
            m_sNextState = "AIStateFindTarget";

            // Explicit cast: a machine that is not a DnmMachineJoinMob throws here.
            m_DnmMachineJoinMob = (DnmMachineJoinMob)Machine;
            if (m_DnmMachineJoinMob.MyCreature == null)
            {
                return false;
            }
            float fWaitBornSec = m_DnmMachineJoinMob.MyCreature.WaitBornSec;
            m_BornTimer = new CCountDownTimer(fWaitBornSec);
            return true;
        }

        /// <summary>
        /// Restarts the countdown; does nothing before Init has created the timer.
        /// </summary>
        public void ResetBornSec()
        {
            if (null == m_BornTimer)
            {
                return;
            }
            m_BornTimer.Reset();
        }
        // run inplace    
        public override bool Prepare()
        {
            bool bReady = base.Prepare();
            if (bReady)
            {
                Status = StateStatus.e_RUN;
            }
            return bReady;
        }

        public override void Start()
        {

        }

        public override void Run()
        {
            // 生物进入入场倒计时
            if (m_bEnableUpdate)
            {
                // 入场倒计时应该停止在魔法阵处
                m_BornTimer.Update(-1);
            }

            // 生物出生
            if (m_BornTimer.IsEnd)
            {
                m_DnmMachineJoinMob.MyCreature.WaitBornSec = 0;

                // m_bAddPool is set only when this call adds the ID, so if the ID was already
                // pooled the ContainsKey check repeats each tick.
                if (!m_bAddPool)
                {
                    long uTick = m_DnmMachineJoinMob.MyCreatureID;
                    if (!DnmAIStateMachine.m_CreaturePool.ContainsKey(uTick))
                    {
                        DnmAIStateMachine.m_CreaturePool.Add(uTick, m_DnmMachineJoinMob.MyCreature);
                        m_bAddPool = true;
                    }
                }


                // 进入战场
                Vector3 vTarPos = m_DnmMachineJoinMob.TarPos;
                // A move is re-sent when the current target lies past X 15 or the mob has stopped.
                // A mob already heading to X 15 or less is left alone, while a target of X 20, for
                // example, is replaced.
                if (vTarPos.x > 15f || !m_DnmMachineJoinMob.IsMoving)
                {
                    Vector2 vTarget = new Vector2(15f, m_DnmMachineJoinMob.CurPosZ);

                    ActorMoveCommand cmd = new ActorMoveCommand();
                    cmd.commandType = ActorCommandType.Move;
                    cmd.targetPosition = vTarget;

                    // The command goes through SendMessage by the method name DoCommand rather
                    // than a direct call.
                    Machine.SendMessage("DoCommand", cmd);
                }

                if (m_DnmMachineJoinMob.CurPos.x <= 15f)
                {
                    Status = StateStatus.e_END;
                }
            }
        }

        public override void OnNotify(int nNotifyType, int nParamX, int nParamY, float ParamF)
        {
            int dwTeam = nParamX;
            int TEAM = (int)m_DnmMachineJoinMob.MyCreature.Team;
            // Notifies for other teams are ignored.
            if (TEAM != dwTeam)
            {
                return;
            }
            long uTick = m_DnmMachineJoinMob.MyCreatureID;

            switch (nNotifyType)
            {
                case 1:
                    {
                        m_bEnableUpdate = true;
                        break;
                    }
                case 2:
                    {
                        //停止进场倒计时，进场人立刻出现
                        m_BornTimer.IsEnd = true;
                        // Zeroing WaitBornSec here as well as in Run keeps the creature's wait at
                        // 0 from the moment of the skip.
                        m_DnmMachineJoinMob.MyCreature.WaitBornSec = 0;
                        break;
                    }
                default:
                    {
                        //nothing to do
                        break;
                    }
            }
        }

        public override void End()
        {
            m_fSec = 0;
            if (!string.IsNullOrEmpty(m_sNextState))
            {
                // Only logs; the transition still happens even when X is past 15.
                if (m_DnmMachineJoinMob.CurPos.x > 15f)
                {
                    Debug.Log(string.Format("Error       AIStateStartMoveJoin--End()--CurPos.x =({0}) > 15.0f", m_DnmMachineJoinMob.CurPos.x));
                }
                ToNextState(m_sNextState);
            }
            else
            {
                Debug.Log("Error       AIStateStartMoveJoin--m_sNextState = IsNullOrEmpty");
            }
        }
    }
}

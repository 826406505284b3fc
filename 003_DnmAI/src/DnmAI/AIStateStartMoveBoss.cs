/*
 * Walks a boss into the fight. Init sets a default target from born position 1 and a five-second
 * walk timer whose timeout is DnmAIModule.OnBossInEnd. Prepare goes straight to e_RUN, so Start is
 * empty. Notify 3 starts the timers. For team 2 the boss is sent to its BornArea position at a
 * speed taken from the notify. For other teams the walk is shortened and, if the boss has a
 * pre-avatar, a two-second avatar timer leads into DoChangeAvatar. Run fires the timeout once the
 * boss reaches the target X, and notify 1 restores the saved speed and ends the state.
 */
using UnityEngine;
using DnmAI;

namespace DnmAI
{
    class AIStateStartMoveBoss : AIStateStart
    {
        public CCountDownTimer m_BornTimer = null;                 //creature出生倒计时
        public DnmMachineBoss m_DnmMachineBoss = null;
        public bool m_bEnableUpdate = false;

        public float m_fRealSpeed = 0;

        private Vector3 m_TargetPos;

        private Creature.CAvatar m_TempAvatar = null;
        private GameObject m_FxPrefab;

        public CCountDownTimer m_AvatarTimer = null;

        public override bool Init()
        {
            Status = StateStatus.e_PREPARE;
            m_sNextState = "AIStateFindTarget";

            m_bEnableUpdate = false;

            m_TargetPos = Singleton<DnmAIModule>.Instance.GetBornPos(1);

            m_DnmMachineBoss = (DnmMachineBoss)Machine;
            if (m_DnmMachineBoss.MyCreature == null)
            {
                return false;
            }
            float fWaitBornSec = m_DnmMachineBoss.MyCreature.WaitBornSec;
            // Run calls this timeout on arrival, and DoChangeAvatar hands it on to the avatar
            // timer.
            m_BornTimer = new CCountDownTimer(5.0f);     // 行走时间 5s        
            m_BornTimer.OnTimeOut = new CCountDownTimer.CallTimeOut(Singleton<DnmAIModule>.Instance.OnBossInEnd);

            return true;
        }

        public override void OnLoad()
        {
            // Loaded once per instance and played by DoChangeAvatar.
            if (null == m_FxPrefab)
            {
                m_FxPrefab = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>("FX_BOSS_EVOLUTION");
            }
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
            if (m_bEnableUpdate)
            {
                m_BornTimer.Update(-1);

                //到达目的地，或者时间位置
                if (!m_BornTimer.IsStop && m_DnmMachineBoss.CurPosX <= m_TargetPos.x)
                {
                    if (m_BornTimer.OnTimeOut != null)
                    {
                        m_BornTimer.OnTimeOut();
                    }
                    m_BornTimer.IsEnd = true; 
                }

                if (null != m_AvatarTimer)
                {
                    m_AvatarTimer.Update(-1);
                }

                if (!m_DnmMachineBoss.IsMoving)
                {
                    // While the boss stands still, it is turned using the fixed point (-12, 0,
                    // -15) and its current position.
                    m_DnmMachineBoss.m_Behaviour.CachedTransform.localRotation = Math3d.LookAtDir(new Vector3(-12, 0, -15), m_DnmMachineBoss.CurPos);
                }
            }
        }

        public void DoChangeAvatar()
        {
            // Only a grade above zero plays the change. With an avatar timer, the sequence is 2 s
            // before this call and 1.5 s more before OnBossInEnd, about 3.5 s after notify 3.
            if (m_DnmMachineBoss.m_BossData.m_Avatar.m_nGrade > 0)
            {
                m_DnmMachineBoss.m_Behaviour.m_Behaviour.actorAnimationController.PlayAnimation(ActorAnimation.SKL1);

                m_DnmMachineBoss.m_Behaviour.m_Behaviour.ShowFX(m_FxPrefab, FxType.FxCastOut, 2f);

                DNMTools.PlaySound("S_H_BATTLE_CLAIM");

                if (m_AvatarTimer != null)
                {
                    m_AvatarTimer.m_fSecTotal = 1.5f;
                    m_AvatarTimer.Reset();
                    m_AvatarTimer.OnTimeOut = m_BornTimer.OnTimeOut;
                    // Invoke schedules the machine's CallChgAvatar method by name 0.5 s from now.
                    m_DnmMachineBoss.Invoke("CallChgAvatar", 0.5f);
                }
            }

        }

        public override void OnNotify(int nNotifyType, int nParamX, int nParamY, float ParamF)
        {
            int dwTeam = nParamX;
            int nRound = nParamY;
            long uTick = m_DnmMachineBoss.MyCreatureID;
            switch (nNotifyType)
            {
                case 3:       // 大波出生指令
                    {
                        m_bEnableUpdate = true;

                        if (dwTeam == 2)           // boss
                        {
                            int nBornArea = m_DnmMachineBoss.MyCreature.BornArea;               //出生点区域
                            m_TargetPos = Singleton<DnmAIModule>.Instance.GetBornPos(nBornArea);// 取出生点

                            m_fRealSpeed = m_DnmMachineBoss.m_Behaviour.moveSpeed;
                            // The notify's Y parameter becomes the walk speed; the normal speed is
                            // kept in m_fRealSpeed for notify 1 to restore.
                            m_DnmMachineBoss.m_Behaviour.moveSpeed = nRound;

                            Vector2 xzVec = new Vector2(m_TargetPos.x, m_TargetPos.z);  //走到出生点

                            ActorMoveCommand cmdMoveReq = new ActorMoveCommand();
                            cmdMoveReq.commandType = ActorCommandType.Move;
                            cmdMoveReq.targetPosition = xzVec;
                            m_DnmMachineBoss.m_Behaviour.DoCmd(cmdMoveReq);
                        }
                        else
                        {
                            m_fRealSpeed = m_DnmMachineBoss.m_Behaviour.moveSpeed;
                            // Starts the five-second timer as if 1.25 s had already passed,
                            // leaving 3.75 s.
                            m_BornTimer.m_fSecExe = 1.25f;//大概出生

                            if (m_DnmMachineBoss.m_BossData.m_PreAvatar != null)
                            {
                                // With a pre-avatar the walk is cut short and the avatar timer
                                // takes over.
                                m_BornTimer.IsEnd = true;       //强制结束走动

                                m_AvatarTimer = new CCountDownTimer(2f);
                                m_AvatarTimer.OnTimeOut = new CCountDownTimer.CallTimeOut(DoChangeAvatar);
                            }
                        }
                        break;
                    }
                case 1:
                    {
                        // Restores the speed saved by notify 3; before any notify 3, m_fRealSpeed
                        // is still 0.
                        m_DnmMachineBoss.m_Behaviour.moveSpeed = m_fRealSpeed;

                        Status = StateStatus.e_END;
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
                ToNextState(m_sNextState);
            }
        }
    }
}

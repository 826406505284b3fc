/*
 * Drives a boss's sudden entrance in three phases, each selected by a flag. An e_SUDDEN
 * notification changes the boss's speed and sends it toward x 16, z -10 (m_bEnableUpdate). Once it
 * reaches x 16 or less, it waits one second (m_bUpdateWait). DoKillAllMob then plays the clean-mob
 * effect, clears the other mobs, and starts a 1.5 second timer that calls DnmAIModule.OnBossInEnd
 * (m_bUpdateInTimer). The born timer, speed and boss fields come from AIStateStartMoveBoss.
 */
using UnityEngine;
using StateCreator;

namespace DnmAI
{
    internal class AIStateStartMoveSudden : AIStateStartMoveBoss
    {
        public Transform m_Trans;
        public bool m_bUpdateInTimer;
        public bool m_bUpdateWait;
        public CCountDownTimer m_InTimer;
        public float m_fWaitSec;

        public AIStateStartMoveSudden()
        {

        }

        public override bool Init()
        {
            bool bInit = base.Init();
            if (bInit == false)
            {
                return false;
            }
            // The born timer's timeout now points to DoKillAllMob, so the wait phase can call it
            // directly.
            m_BornTimer.OnTimeOut = DoKillAllMob;
            m_bUpdateInTimer = false;
            m_bUpdateWait = false;
            m_InTimer = new CCountDownTimer(1.5f);
            m_InTimer.OnTimeOut = Singleton<DnmAIModule>.Instance.OnBossInEnd;
            m_fWaitSec = 0f;
            return true;
        }

        public override void Run()
        {
            if (m_bEnableUpdate)
            {
                m_BornTimer.Update();
                if (m_DnmMachineBoss.CurPosX <=16)
                {
                    m_bEnableUpdate = false;
                    m_bUpdateWait = true;
                    // Marking the born timer as ended is what lets the wait branch start counting
                    // its second.
                    m_BornTimer.IsEnd = true;
                }
            }
            else if (m_bUpdateWait)
            {
                if (m_BornTimer != null && m_BornTimer.IsEnd)
                {
                    // m_fWaitSec counts time only after arrival. At 1 second DoKillAllMob runs,
                    // and it clears m_bUpdateWait, so it runs only once.
                    m_fWaitSec += Time.deltaTime;
                    if (m_fWaitSec>=1f)
                    {
                        m_BornTimer.OnTimeOut();
                    }
                }
            }
            else if (m_bUpdateInTimer)
            {
                m_InTimer.Update();
            }
        }

        public override void OnNotify(int nNotifyType, int nParamX, int nParamY, float fParamF)
        {
            switch (nNotifyType)
            {
                case (int)AI_NOTIFY.e_SUDDEN:
                    m_bEnableUpdate = true;
                    m_Trans = m_DnmMachineBoss.m_Behaviour.CachedTransform;
                    // Without a SUDDEN record, only the update flag and transform are set and no
                    // move command is sent.
                    SUDDEN data = ModuleBase<SaveDataMgr>.Instance.GetSuddenData(1);
                    if(data!=null)
                    {
                        // A positive n_VALUE_2 overrides the notified speed, and if both are zero
                        // or less the current speed is kept. With n_VALUE_2 0 and nParamY 8, the
                        // boss moves at 8. The old speed is saved in m_fRealSpeed before the
                        // change.
                        int nNewMoveSpeed = data.n_VALUE_2;
                        if(nNewMoveSpeed>0)
                        {
                            nParamY = nNewMoveSpeed;
                        }
                        if(nParamY <=0)
                        {
                            nParamY = (int)m_DnmMachineBoss.m_Behaviour.moveSpeed;
                        }
                        m_fRealSpeed = m_DnmMachineBoss.m_Behaviour.moveSpeed;
                        m_DnmMachineBoss.m_Behaviour.moveSpeed = nParamY;

                        m_DnmMachineBoss.m_BossData.AddFxSet(FxSet.nCleanMob, data.n_VALUE_3);
                        Vector3 vTarPos = new Vector3(16, 0, -10);
                        Vector2 vTarPos2D = new Vector2(vTarPos.x, vTarPos.z);
                        ActorMoveCommand command = new ActorMoveCommand()
                        {
                            commandType = ActorCommandType.Move,
                            targetPosition = vTarPos2D,
                        };
                        Machine.SendMessage("DoCommand", command);

                    }
                    break;
                default:
                    base.OnNotify(nNotifyType, nParamX, nParamY, fParamF);
                    break;
            }
        }

        public void DoKillAllMob()
        {
            int nFxFullID = m_DnmMachineBoss.m_BossData.GetFxSetFullID(FxSet.nCleanMob);
            // Uses scale 1 when no e_SUDDEN notification has set m_Trans.
            float fScale = m_Trans != null ? m_Trans.localScale.x : 1;
            m_DnmMachineBoss.m_Behaviour.PlayFx(nFxFullID, FxType.FxCastOut, fScale);
            Singleton<DnmAIModule>.Instance.ClearMobExcludeID(m_DnmMachineBoss.MyCreatureID, 14, DnmAISTATE.e_STATE_END);
            Singleton<DnmAIModule>.Instance.m_nAllJoin = 0;
            Singleton<DnmAIModule>.Instance.SetDeadOutsideMob();
            m_bUpdateInTimer = true;
            m_bUpdateWait = false;
        }
    }
}

/*
 * Brings a boss into the fight by dropping it from above. Init lifts the boss's attribute position
 * to Y 40 and builds a one-second timer whose timeout is DnmAIModule.OnBossInEnd. Prepare goes
 * straight to e_RUN, so Start is empty. The fall begins only when notify 3 arrives. Run then moves
 * the boss down with growing speed until it touches Y 0 or the timer ends; either way it snaps to
 * the ground and joins the game. Other notifies go to AIStateStart.
 */
using UnityEngine;
using DnmAI;

namespace DnmAI
{
    class AIStateStartFallBoss : AIStateStart
    {
        CCountDownTimer m_BornTimer = null;                 //creature出生倒计时
        DnmMachineBoss m_DnmMachineBoss = null;
        private bool m_bEnableUpdate;

        private Transform m_Trans = null;

        float m_fV = 0f;

        private float m_fUpdateSec;

        public override bool Init()
        {
            Status = StateStatus.e_PREPARE;
            m_sNextState = "AIStateFindTarget";

            m_bEnableUpdate = false;

            m_fUpdateSec = 0;

            // Explicit cast: a machine that is not a DnmMachineBoss throws here instead of giving
            // null.
            m_DnmMachineBoss = (DnmMachineBoss)Machine;
            if (m_DnmMachineBoss.MyCreature == null)
            {
                return false;
            }
            Vector3 vPos = m_DnmMachineBoss.MyCreature.m_Attribute.m_vCurPos;
            vPos.y = 40;
            m_DnmMachineBoss.MyCreature.m_Attribute.m_vCurPos = vPos;
            float fWaitBornSec = m_DnmMachineBoss.MyCreature.WaitBornSec;

            // The callback set here is called directly by Run when the boss lands.
            m_BornTimer = new CCountDownTimer(1.0f);     // 下落时间1.0秒
            m_BornTimer.OnTimeOut = new CCountDownTimer.CallTimeOut(Singleton<DnmAIModule>.Instance.OnBossInEnd);

            return true;
        }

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
            m_fUpdateSec += Time.deltaTime;
            // Updates with less than 0.005 s of accumulated time are skipped; at about 60 frames
            // per second each frame's 0.0167 s passes, so this only throttles very high frame
            // rates.
            if (m_fUpdateSec < 0.005f)
            {
                return;
            }
            m_fUpdateSec = 0;
            if (m_bEnableUpdate)
            {
                // Speed grows by 6 per processed update, not per second, while the step uses this
                // frame's deltaTime: after three updates at a dt of 0.02 the drop is 18 × 0.02 =
                // 0.36.
                m_fV += 6f;
                m_Trans.Translate(Vector3.down * Time.deltaTime * m_fV, Space.World);
                m_BornTimer.Update(-1);

                if (m_Trans.localPosition.y <= 0)
                {
                    m_bEnableUpdate = false;

                    m_Trans.localPosition = new Vector3(m_Trans.localPosition.x, 0, m_Trans.localPosition.z);
                    m_DnmMachineBoss.MyCreature.JoinGame = true;
                    m_BornTimer.OnTimeOut();
                    int nFxSetId = m_DnmMachineBoss.m_BossData.GetFxSetFullID(FxSet.nRunEsc);
                    float scale = m_Trans.localScale.x;
                    m_DnmMachineBoss.m_Behaviour.PlayFx(nFxSetId, FxType.FxCastOut, scale);
                }
                else if (m_BornTimer.IsEnd)     // 已经倒计时结束
                {
                    m_bEnableUpdate = false;
                    m_Trans.localPosition = new Vector3(m_Trans.localPosition.x, 0, m_Trans.localPosition.z);
                    m_DnmMachineBoss.MyCreature.JoinGame = true;
                }
            }
        }

        public override void OnNotify(int nNotifyType, int nParamX, int nParamY, float ParamF)
        {
            int dwTeam = nParamX;
            int nRound = nParamY;
            long uTick = m_DnmMachineBoss.MyCreatureID;

            if (3 == nNotifyType)      // 大波出生指令
            {
                m_bEnableUpdate = true;

                // m_Trans is first assigned here, so Run's fall needs notify 3 before
                // m_bEnableUpdate can be true.
                m_Trans = m_DnmMachineBoss.m_Behaviour.CachedTransform;

                if (dwTeam == 3)
                {
                    // 设定生物位置
                    Vector3 vCurPos = m_DnmMachineBoss.CurPos;
                    vCurPos.y = 40f;
                    m_DnmMachineBoss.CurPos = vCurPos;

                    // The direction works out to (-10, 0, 0), so the boss is turned to face
                    // negative X.
                    Vector3 vSrcPos = new Vector3(vCurPos.x - 10f, vCurPos.y, vCurPos.z);
                    Vector3 vCheckedPos = new Vector3(vCurPos.x, vCurPos.y, vCurPos.z);
                    Vector3 vDirPos = vSrcPos - vCheckedPos;

                    // 设定生物角度
                    m_Trans.localRotation = Quaternion.LookRotation(vDirPos);
                }

             }
            else
            {
                // Other notifies fall through to AIStateStart, where type 1 ends the state and
                // enables passives.
                base.OnNotify(nNotifyType, nParamX, nParamY, ParamF);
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

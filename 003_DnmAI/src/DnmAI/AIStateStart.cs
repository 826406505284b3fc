/*
 * Default opening state for a DnmAIStateMachine creature. Init names AIStateFindTarget as the next
 * state when none is set. Each Start call sends an idle command and applies the model scale, and
 * after 0.25 s of accumulated time the status moves to e_RUN, whose Run does nothing. The state
 * then waits for notify type 1, which ends it and calls the static EnablePassiveSkill, a method
 * subclasses also use. End hands over to the next state only if one is named.
 */
using System.Collections.Generic;
using UnityEngine;
using DnmAI;

namespace DnmAI
{
    class AIStateStart : StateCreator.CState
    {
        public float m_fSec = 0;
        protected DnmAIStateMachine m_MyAI = null;

        public override bool Init()
        {
            Status = StateStatus.e_PREPARE;
            if (string.IsNullOrEmpty(m_sNextState))
                m_sNextState = "AIStateFindTarget";
            return true;
        }

        // run inplace    
        public override bool Prepare()
        {
            bool bReady = base.Prepare();
            if (bReady)
            {
                Status = StateStatus.e_START;
            }
            return bReady;
        }

        public override void Start()
        {
            // Recast on every call, so a machine of another type gives null and Start only
            // accumulates time.
            m_MyAI = Machine as DnmAIStateMachine;

            m_fSec += Time.deltaTime;
            if (null == m_MyAI)
            {
                return;
            }

            // 0.25秒后检测是否播入场动作
            if (m_fSec >= 0.25f && null != Machine)
            {
                m_fSec = 0;
                Status = StateStatus.e_RUN;
            }

            //播入场动作
            if (m_MyAI.m_Behaviour != null)
            {
                ActorIdleCommand cmd1 = new ActorIdleCommand();
                cmd1.commandType = ActorCommandType.Idle;
                m_MyAI.m_Behaviour.DoCmd(cmd1);
            }

            if (m_MyAI.m_Behaviour == null || m_MyAI.MyCreature == null)
            {
                return;
            }
            float fRate = m_MyAI.MyCreature.m_BaseData.f_MODEL_RATE;
            // Scaling Vector3.one by (r, r, r) yields a uniform scale: an f_MODEL_RATE of 1.5
            // gives (1.5, 1.5, 1.5).
            m_MyAI.m_Behaviour.CachedTransform.localScale = Vector3.Scale(Vector3.one, new Vector3(fRate, fRate, fRate));
        }

        public override void Run()
        {
        }

        public override void OnNotify(int nNotifyType, int nParamX, int nParamZ, float fParam)
        {
            // Notifies after the end are ignored, so a repeated type 1 does not apply passives and
            // buffs twice.
            if (Status == StateStatus.e_END)
            {
                return;
            }
            if (nNotifyType == 1)
            {
                Status = StateStatus.e_END;

                m_MyAI = Machine as DnmAIStateMachine;
                EnablePassiveSkill(m_MyAI);
            }
        }

        /// <summary>
        /// Passive skills fire for any creature that has a MyCreature, but the opening buffs below
        /// also need a positive creature ID and an attribute block.
        /// </summary>
        public static void EnablePassiveSkill(DnmAIStateMachine GetAI)
        {
            if (null == GetAI)
            {
                return;
            }
            if (null == GetAI.MyCreature)
            {
                return;
            }
            // 激发被动
            GetAI.DoPassiveSkill();

            if (GetAI.MyCreatureID <= 0)
            {
                return;
            }

            if (null == GetAI.MyCreature.m_Attribute)
            {
                return;
            }
            //----开战时的自带BUFF-----队长技 ------- pk第一波所有dnm的队长技
            if (GetAI.MyCreature.m_Attribute.m_nIndex == 1
                || GetAI.MyCreature.m_Attribute.m_nIndex == 4)
            {
                SKILL_DATA data = GetAI.MyCreature.m_Attribute.m_LeadAtk;
                if (null != data)
                {
                    int nBuffID = ConstDataUtil.HalfToFull(data.n_ID, 3);
                    GetAI.DoAddBuffCmd(nBuffID, 99999);
                }
            }
            //加personality 对战斗内的生物生效 ----如果是pk中的第一波对手
            if (GetAI.MyCreature.m_Attribute.m_nIndex == 1)
            {
                List<int> list = null;
                GetAI.DoListSkillBuff(list);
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

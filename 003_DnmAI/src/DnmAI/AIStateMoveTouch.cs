/*
 * Keeps a creature in this state only while it is moving. Init clears the machine's target
 * creature and Start goes to RUN. Run ends the state as soon as the machine reports it has
 * stopped, and End then moves to m_sNextState.
 */
using UnityEngine;
using StateCreator;

namespace DnmAI
{
    class AIStateMoveTouch : CState
    {
        protected float m_fSec;
        protected bool m_bMoving;
        protected DnmAIStateMachine m_MyAI;
        public Vector2 m_vTarPos;

        public AIStateMoveTouch()
        {

        }

        public override bool Init()
        {
            this.Status = CState.StateStatus.e_PREPARE;
            m_fSec = 0;
            m_bMoving = false;
            // Run uses m_MyAI without checking it, so Init must have succeeded first.
            m_MyAI = (DnmAIStateMachine)Machine;
            if (m_MyAI == null)
            {
                return false;
            }
            m_MyAI.TargetCreature = null;
            return true;
        }

        public override bool Prepare()
        {
            bool bReady = base.Prepare();
            if (bReady == true)
            {
                this.Status = CState.StateStatus.e_START;

            }
            return bReady;
        }

        public override void Start()
        {
            this.Status = CState.StateStatus.e_RUN;
        }

        public override void Run()
        {
            if (m_MyAI.m_Behaviour == null)
            {
                return;
            }
            if (m_MyAI.IsMoving == false)
            {
                Status = CState.StateStatus.e_END;
                return;
            }
        }

        //触摸，设置目标值
        public void TouchMove(Vector2 vTo)
        {
            // Only stores the touch point; no move command is sent from here.
            m_vTarPos = new Vector2(vTo.x, vTo.y);
        }

        public override void End()
        {
            m_fSec = 0;
            ToNextState(m_sNextState);
        }
    }
}

/*
 * Makes a creature wander between random points. Init sets the next state to AIStateEnd, Start
 * goes straight to RUN, and Run sends a fresh random move whenever the last target has been
 * reached. Run never ends the state by itself.
 */
using System;
using UnityEngine;
using StateCreator;

namespace DnmAI
{
    internal class AIStateMove : CState
    {
        protected float m_fSec;
        protected Vector2 m_vTarPos;
        protected bool m_bMoving;

        public AIStateMove()
        {

        }

        public override bool Init()
        {
            this.Status = CState.StateStatus.e_PREPARE;
            m_fSec = 0;
            m_vTarPos = new Vector2(0, 0);
            m_bMoving = false;
            m_sNextState = "AIStateEnd";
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
            DnmAIStateMachine MyMachine = (DnmAIStateMachine)Machine;
            // The cast throws for a machine that is not a DnmAIStateMachine; this check only
            // catches a missing machine or behaviour.
            if (MyMachine == null || MyMachine.m_Behaviour == null)
            {
                return;
            }
            if (m_bMoving == false)
            {
                m_bMoving = true;
                RandomMove();
            }
            // Arrival compares positions truncated to whole units, so 12.9 counts as 12. Once both
            // axes match, the next Run picks a new target.
            if ((int)MyMachine.CurPosX == (int)m_vTarPos.x && (int)MyMachine.CurPosZ == (int)m_vTarPos.y)
            {
                m_bMoving = false;
            }
        }

        public void RandomMove()
        {
            // The int overload of Random.Range excludes its upper bound, so X falls in -300 to 300
            // and Z in -200 to 64.
            float nToOne = UnityEngine.Random.Range(-300, 301);
            float nToZ = UnityEngine.Random.Range(-200, 65);
            m_vTarPos = new Vector2(nToOne, nToZ);
            Vector2 vTarPos = new Vector2(nToOne, nToZ);
            ActorMoveCommand commandMove = new ActorMoveCommand()
            {
                commandType = ActorCommandType.Move,
                targetPosition = vTarPos,
            };
            Machine.SendMessage("DoCommand", commandMove);
        }


        public override void End()
        {
            m_fSec = 0;
            ToNextState(m_sNextState);
        }




    }
}

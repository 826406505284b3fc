/*
 * Drives a creature off the field. Init sets an exit X of 30, clears the machine's states, calls
 * DnmAIModule.EnableCollider(false, 15) and clears the dizzy and idle flags. Start waits one
 * second and then sends a move toward the fight module's escape X at the creature's current Z. Run
 * re-sends that move each tick until the creature's X reaches the exit X. At that point the
 * creature leaves the game, the AI module is told an actor left the scene, and End hands over to
 * the configured next state.
 */
using UnityEngine;
using DnmAI;

namespace DnmAI
{
    class AIStateLeave : StateCreator.CState
    {
        private float m_fSec = 0;
        private Vector2 m_vTarPos;
        private Vector2 m_vXZ = new Vector2();
        private bool m_bMoving = false;
        private DnmAIStateMachine m_DnmMachine = null;
        private Transform m_Trans = null;

        public override int StateID
        {
            get { return 6; }
            set { m_nStateID = value; }
        }

        public override bool Init()
        {
            Status = StateStatus.e_PREPARE;
            m_fSec = 0;
            // Exit threshold on X. Run compares against this x only, while the move target comes
            // from the fight module's escape X, so the two values together decide when Run ends.
            m_vTarPos = new Vector2(30f, 0f);
			m_bMoving = false;
            m_DnmMachine = (DnmAIStateMachine)Machine;

            m_Trans = m_DnmMachine.m_Behaviour.CachedTransform;

            m_DnmMachine.ClearAllState();

            DnmAIModule.EnableCollider(false, 15);
            if (null != m_DnmMachine.MyCreature && null != m_DnmMachine.MyCreature.m_Attribute)
            {
                m_DnmMachine.MyCreature.m_Attribute.m_bDizzy = false;
                m_DnmMachine.MyCreature.m_Attribute.m_bIdle = false;
            }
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
            // One second of accumulated deltaTime must pass before the move is issued and the
            // status turns e_RUN.
            m_fSec += Time.deltaTime;
            if (m_fSec >= 1f && null != Machine)
            {
                m_fSec = 0;
                Status = StateStatus.e_RUN;
                m_DnmMachine.m_Behaviour.moveSpeed = 15f;
                m_vXZ = new Vector2(Singleton<DnmFightModule>.Instance.m_fEscapeX, m_DnmMachine.CurPosZ);
                ActorMoveCommand cmd = new ActorMoveCommand();
                cmd.commandType = ActorCommandType.Move;
                cmd.targetPosition = m_vXZ;
                cmd.m_fMoveSec = 1f;
                m_DnmMachine.m_Behaviour.DoCmd(cmd);
            }
        }

        public override void Run()
        {
            if (Time.timeScale < 1f)
            {
                Time.timeScale = 1f;
            }
            // Both sides are truncated to int, so an X of 29.9 counts as 29 and keeps moving,
            // while 30.2 counts as 30 and ends the state.
            if ((int)m_DnmMachine.CurPosX >= (int)m_vTarPos.x)
            {
                Status = StateStatus.e_END;
                m_DnmMachine.MyCreature.JoinGame = false;
                Singleton<DnmAIModule>.Instance.DoActorLeaveScene();
            }
            else
            {
                ActorMoveCommand cmd = new ActorMoveCommand();
                cmd.commandType = ActorCommandType.Move;
                cmd.targetPosition = m_vXZ;
                m_DnmMachine.m_Behaviour.DoCmd(cmd);
            }
        }

        public override void End()
        {
            m_fSec = 0;
            m_bMoving = false;
			ToNextState(m_sNextState);
        }
    }
}

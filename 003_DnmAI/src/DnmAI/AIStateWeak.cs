/*
 * Moves from PREPARE to RUN one step per call, writes the current stage into StateName at each
 * step, and does nothing while running. It only reaches END when OnTimeStart is called. End
 * changes only StateName and, unlike the other states here, does not call ToNextState.
 */
using UnityEngine;
using StateCreator;

namespace DnmAI
{
    internal class AIStateWeak : CState
    {
        private bool m_bSendCommand;
        public AIStateWeak()
        {

        }

        public override bool Init()
        {
            this.StateName = "AIStateWeak--Init()";
            this.Status = CState.StateStatus.e_PREPARE;
            return true;
        }

        public override bool Prepare()
        {
            this.StateName = "AIStateWeak--Prepare()";
            this.Status = CState.StateStatus.e_START;
            return true;
        }

        public override void Start()
        {
            this.StateName = "AIStateWeak--Start()";
            this.Status = CState.StateStatus.e_RUN;
        }

        public override void Run()
        {
            this.StateName = "AIStateWeak--Run()";
            if (m_bSendCommand)
            {
                return;
            }
        }

        public void OnTimeStart()
        {
            // Nothing in this class calls OnTimeStart, so the end of this state must be triggered
            // by outside code.
            m_bSendCommand = false;
            this.Status = CState.StateStatus.e_END;
        }

        public override void End()
        {
            this.StateName = "AIStateWeak--End()";
        }
    }
}

/*
 * Plays a creature's win action. The state moves from PREPARE through START to RUN, and on
 * entering RUN it sends a single Win command to the machine's behaviour. It never sets END itself,
 * and Run, End and OnNotify do nothing.
 */
using UnityEngine;
using StateCreator;

namespace DnmAI
{
    internal class AIStateWin : CState
    {
        protected DnmAIStateMachine m_MyAI;

        public AIStateWin()
        {

        }
        public override bool Init()
        {
            Status = CState.StateStatus.e_PREPARE;
            return true;
        }

        public override bool Prepare()
        {
            Status = CState.StateStatus.e_START;
            return true;
        }

        public override void Start()
        {
            Status = CState.StateStatus.e_RUN;
            // The as cast leaves m_MyAI null for other machine types, and then no command is sent.
            m_MyAI = Machine as DnmAIStateMachine;
            if (m_MyAI == null)
            {
                return;
            }
            if (m_MyAI.m_Behaviour != null)
            {
                
                ActorWinCommand AICmd = new ActorWinCommand()
                {
                    commandType = ActorCommandType.Win,
                    
                };
                m_MyAI.m_Behaviour.DoCmd(AICmd);
                
            }
        }

        public override void Run()
        {

        }

        public override void OnNotify(int nNotifyType, int ParamX, int ParamY, float ParamF)
        {
            switch ((AI_NOTIFY)nNotifyType)
            {
                case DnmAI.AI_NOTIFY.e_INIT_CREATURE:
                    break;
            }
        }

        public override void End()
        {

        }
    }
}

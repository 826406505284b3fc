/*
 * Brings a support creature onto the field. It waits for a born timer, registers the creature in
 * the shared creature pool, then walks it right until it reaches DnmFightModule.m_fSupportX. Init
 * builds the timer from WaitBornSec, but it only ticks after an e_INIT_CREATURE notification
 * carrying this creature's index; e_SUPPORT_COUNTDOWN_RESUME ends the wait at once. Prepare jumps
 * straight to RUN, and End switches to m_sNextState and resets the status to e_INIT.
 */
using StateCreator;
using UnityEngine;

namespace DnmAI
{
    class AIStateSupportStartMoveJoin : AIStateStartMoveJoin
    {
        private CCountDownTimer m_BornTimer;
        private DnmMachinePlayer m_DnmMachinePlayer;
        private bool m_bEnableUpdate;
        private bool m_bAddPool;
        public AIStateSupportStartMoveJoin()
        {

        }
        public override int StateID
        {
            get
            {
                return (int)DnmAISTATE.e_STATE_SUPP_START;
            }
            set
            {
                m_nStateID = value;
            }
        }
        public override bool Init()
        {
            m_bEnableUpdate = false;
            m_bAddPool = false;
            this.Status = CState.StateStatus.e_PREPARE;
            m_DnmMachinePlayer = (DnmMachinePlayer)Machine;
            if (m_DnmMachinePlayer.MyCreature == null)
            {
                return false;
            }
            float fBornSec = m_DnmMachinePlayer.MyCreature.WaitBornSec;
            m_BornTimer = new CCountDownTimer(fBornSec);
            return true;
        }
        public override bool Prepare()
        {
            bool bReady = base.Prepare();
            if (bReady == true)
            {
                this.Status = CState.StateStatus.e_RUN;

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
                m_BornTimer.Update();
            }

            if (m_BornTimer.IsEnd)
            {
                if (m_bAddPool == false)
                {
                    long nCreatureID = m_DnmMachinePlayer.MyCreatureID;
                    // A creature already in the static pool is not added again; m_bAddPool then
                    // stays false and the check repeats every frame.
                    if (DnmAIStateMachine.m_CreaturePool.ContainsKey(nCreatureID) == false)
                    {
                        DnmAIStateMachine.m_CreaturePool.Add(nCreatureID, m_DnmMachinePlayer.MyCreature);
                        m_bAddPool = true;
                    }
                }

                // The move is sent again whenever the current target lies left of the support line
                // or the creature has stopped. With m_fSupportX 10 it aims at 13, while the end
                // check below fires at x 10.
                if ((m_DnmMachinePlayer.TarPos.x < Singleton<DnmFightModule>.Instance.m_fSupportX) || (m_DnmMachinePlayer.IsMoving == false))
                {
                    Vector2 vTarPos = new Vector2(Singleton<DnmFightModule>.Instance.m_fSupportX + 3, m_DnmMachinePlayer.CurPosZ);
                    ActorMoveCommand commandMove = new ActorMoveCommand()
                    {
                        commandType = ActorCommandType.Move,
                        targetPosition = vTarPos,
                    };
                    m_DnmMachinePlayer.m_Behaviour.DoCmd(commandMove);
                }

                if (m_DnmMachinePlayer.CurPos.x >= Singleton<DnmFightModule>.Instance.m_fSupportX)
                {
                    this.Status = CState.StateStatus.e_END;
                }
            }
        }

        public override void OnNotify(int nNotifyType, int nParamX, int nParamY, float fParamF)
        {
            // nParamX carries the index of the creature the notification is about, and it is
            // compared with this creature's own index. m_DnmMachinePlayer must already be set by
            // Init.
            int nCreatureIndex = nParamX;
            int nMyIndex = m_DnmMachinePlayer.MyCreature.m_Attribute.m_nIndex;
            if (nMyIndex != nCreatureIndex)
            {
                switch ((AI_NOTIFY)nNotifyType)
                {
                    case DnmAI.AI_NOTIFY.e_INIT_CREATURE:
                        // When another creature is initialized, this state ends if the machine's
                        // base update is already running. This creature's model is also scaled
                        // evenly by f_MODEL_RATE (1.2 gives 1.2 on every axis), and its passive
                        // skill is triggered.
                        if (m_DnmMachinePlayer.m_bRunBaseUpdate)
                        {
                            this.Status = CState.StateStatus.e_END;
                        }
                        float fRate = m_DnmMachinePlayer.MyCreature.m_BaseData.f_MODEL_RATE;
                        m_DnmMachinePlayer.m_Behaviour.CachedTransform.localScale = Vector3.Scale(Vector3.one, new Vector3(fRate, fRate, fRate)); //1是正常
                        m_DnmMachinePlayer.DoPassiveSkill();
                        break;
                }
                return;
            }
            long nCreatureID = m_DnmMachinePlayer.MyCreatureID;
            switch ((AI_NOTIFY)nNotifyType)
            {
                case DnmAI.AI_NOTIFY.e_INIT_CREATURE:
                    m_bEnableUpdate = true;
                    break;
                case DnmAI.AI_NOTIFY.e_SUPPORT_COUNTDOWN_RESUME:
                    {
                        m_BornTimer.IsEnd = true;
                    }
                    break;
            }
        }

        public override void End()
        {
         
            m_fSec = 0f;
            // With no next state, End logs and returns without switching, and the status is left
            // unchanged.
            if (string.IsNullOrEmpty(m_sNextState))
            {
                Debug.Log("Error       AIStateSupportStartMoveJoin--m_sNextState = IsNullOrEmpty");
                return;
            }
            if (m_DnmMachinePlayer.CurPos.x < Singleton<DnmFightModule>.Instance.m_fSupportX)
            {
                // Ending while still left of the support line is only logged; the switch happens
                // anyway.
                Debug.Log(string.Format("------------------------>Error       AIStateSupportStartMoveJoin--End()--CurPos.x =({0}) < {1}", m_DnmMachinePlayer.CurPos.x, Singleton<DnmFightModule>.Instance.m_fSupportX) );
            }
            ToNextState(m_sNextState);
            this.Status = CState.StateStatus.e_INIT;
        }
    }
}

/*
 * Runs a boss's escape inside the DnmAI machine: a timed cast, then leaving the field by flying up
 * or walking right. Init turns the boss to face, starts the casting command and loop effect,
 * removes the find-target, fight, weak and beat-back states, and adds two buff resists. Start
 * counts cast time while showing the escape banner. Run then moves the boss each frame until its
 * exit check is met, and End hands over to m_sNextState. m_EscData.m_n_RUN_METHOD picks the exit:
 * 1 flies and 2 runs right.
 */
using UnityEngine;
using StateCreator;


namespace DnmAI
{
    class AIStateEscape : CState
    {
        private float m_fSec;
        private float m_fSingSec;

        private Vector2 m_vTarPos;
        private DnmMachineBoss m_DnmMachineBoss;
        private BossEscData m_EscData;
        private Transform m_Trans;
        private float m_fV;
        public AIStateEscape()
        { }
     
        public override int StateID
        {
            get
            {
                return (int)DnmAISTATE.e_STATE_ESCAPE;
            }
            set
            {
                m_nStateID = value;
            }
        }

        public override bool Init()
        {
            this.Status = CState.StateStatus.e_PREPARE;
            m_fSec = 0;
            m_vTarPos = new Vector2(0, 0);
            // The machine must be a DnmMachineBoss; the cast throws for any other machine type.
            m_DnmMachineBoss = (DnmMachineBoss)Machine;
            if (m_DnmMachineBoss.MyCreature == null)
            {
                return false;
            }
            m_EscData = m_DnmMachineBoss.m_EscData;
            if (m_EscData == null)
            {
                return false;
            }
            // Start compares this value against the summed Time.deltaTime, so it counts as
            // seconds.
            m_fSingSec = m_DnmMachineBoss.m_BossData.m_n_RUN_SING_TIME;
            m_Trans = m_DnmMachineBoss.m_Behaviour.CachedTransform;
            AIStateBaseFindTarget.SetFaceDir(m_DnmMachineBoss.MyCreatureID, m_DnmMachineBoss.MyCreatureID);
            ActorCastingCommand commandCasting = new ActorCastingCommand()
            {
                commandType = ActorCommandType.Casting,
            };
            Machine.SendMessage("DoCommand", commandCasting);

            int nFxFullID = m_DnmMachineBoss.m_BossData.GetFxSetFullID(FxSet.nRunEsc);
            float fScale = m_Trans.localScale.x;
            m_DnmMachineBoss.m_Behaviour.PlayFx(nFxFullID, FxType.FxCastLoop, fScale);

            m_DnmMachineBoss.DelState("AIStateFindTarget");
            m_DnmMachineBoss.DelState("AIStateFight");
            m_DnmMachineBoss.DelState("AIStateWeak");
            m_DnmMachineBoss.DelState("AIStateBeatBack");
            m_DnmMachineBoss.m_BossData.m_BuffSet.AddResist(4);
            m_DnmMachineBoss.m_BossData.m_BuffSet.AddResist(5);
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
            m_fSec += Time.deltaTime;
            // The banner is shown again on every frame of the cast and hidden once the cast
            // completes.
            Singleton<BattleUIController>.Instance.ShowBossEscape(true);
            if (m_fSec >= m_fSingSec)
            {
                m_fSec = 0; 
                this.Status = CState.StateStatus.e_RUN;
                // When the cast completes, the boss leaves play (JoinGame false), the machine's
                // escape update flag is raised, and the UI is refreshed. The boss data is also
                // saved if a boss save slot exists.
                m_DnmMachineBoss.MyCreature.JoinGame = false;
                m_DnmMachineBoss.m_bRunEscUpdate = true;
                m_DnmMachineBoss.NotifyUpdateUI();
                Singleton<BattleUIController>.Instance.ShowBossEscape(false);
                if (m_EscData!=null && m_EscData.m_n_RUN_METHOD == 1)
                {
                    // Only the flying exit moves the shadow under the module object and plays the
                    // cast-out effect.
                    m_DnmMachineBoss.m_Behaviour.SetShadowParent(Singleton<DnmAIModule>.Instance.gameObject, 0.2f);
                    int nFxFullID = m_DnmMachineBoss.m_BossData.GetFxSetFullID(FxSet.nRunEsc);
                    float fScale = m_Trans.localScale.x;
                    m_DnmMachineBoss.m_Behaviour.PlayFx(nFxFullID, FxType.FxCastOut, fScale);
                }
                if (ModuleBase<SaveDataMgr>.Instance.m_Boss != null)
                {
                    ModuleBase<SaveDataMgr>.Instance.m_Boss.SaveData(m_DnmMachineBoss.m_BossData);
                }
               
            }
        }

        public override void Run()
        {
            if (m_EscData == null)
            {
                return;
            }
            // Any other method value leaves the state in RUN with nothing moving, so it never
            // reaches END from here.
            if(m_EscData.m_n_RUN_METHOD==1)
            {
                DoFly();
            }
            else if (m_EscData.m_n_RUN_METHOD == 2)
            {
                DoRunRight();
            }
        }

        public void DoFly()
        {
           // Speed grows by 6 on every frame rather than per second, so the climb speeds up faster
           // at higher frame rates: after three frames it moves at 18 units per second. The state
           // ends once local y passes 100.
           m_fV += 6f;
            m_Trans.Translate(Vector3.up * Time.deltaTime * m_fV, Space.World);
            if(m_Trans.localPosition.y>100)
            {
                Status = CState.StateStatus.e_END;
                m_DnmMachineBoss.MyCreature.JoinGame = false;
            }
        }

        public void DoRunRight()
        {
            if (m_DnmMachineBoss == null)
            {
                return;
            }
            // A new move command toward m_fEscapeX at the current depth goes out on every frame.
            // The state ends once X is within 1 of the target; with m_fEscapeX 40, any X above 39
            // ends it.
            Vector2 vTarPos = new Vector2(Singleton<DnmFightModule>.Instance.m_fEscapeX, m_DnmMachineBoss.CurPosZ);
            ActorMoveCommand commandMove = new ActorMoveCommand()
            {
                commandType = ActorCommandType.Move,
                targetPosition = vTarPos,
                m_fMoveSec = 1.5f
            };
            m_DnmMachineBoss.m_Behaviour.DoCmd(commandMove);
            if(m_DnmMachineBoss.CurPosX > vTarPos.x - 1)
            {
                Status = CState.StateStatus.e_END;
                m_DnmMachineBoss.MyCreature.JoinGame = false;
            }

        }

        public override void End()
        {
            m_fSec = 0;
            ToNextState(m_sNextState);
        }


    }
}

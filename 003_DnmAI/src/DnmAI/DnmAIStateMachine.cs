/*
 * Runs one battle unit's AI as a state machine built on CStateMachine. MakeUpAI registers the
 * named states and the idle and AI countdown timers, and loads the unit's first combat AI entry
 * and change adapter. OnNotifyUpdate is then called every update: it checks the unit's life
 * against the static creature pool, ticks timers, skill cooldowns, buffs and the hate list while
 * the unit lives, and then advances the current state. When the AI timer runs out, ChangeAI moves
 * to the next combat entry. The hate helpers and GetAliveNum read the shared static
 * m_CreaturePool, and FlockPos hands out rotated slots around this unit's position for a given
 * target ID.
 */
using DnmAI;
using Module_Syntax;
using StateMachine;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DnmAI
{
    /// <summary>
    /// 戰鬥的AI狀態機
    /// </summary>
    public class DnmAIStateMachine : CStateMachine
    {


        //---------Attribute---------
        public static Dictionary<long, Creature.CCreature> m_CreaturePool = new Dictionary<long, Creature.CCreature>();
        public static int m_ConstSpPoint = 255; //檢查目標 為開啟的半血戰場的模式數
        public static int m_ConstSpNum = 5;     //特別狀態的座標數目
        /// <summary>
        /// Length in seconds of the eAITIME countdown. MakeUpAI creates that timer with it, and
        /// ChangeAI resets the timer to it after every switch.
        /// </summary>
        public static float m_fConstAISec = 5f;

        /// <summary>
        /// Timer keys under the names the states use; the same timers as AIDefine.eTIMER.
        /// </summary>
        public enum EAITimer
        {
            e_COMBAT_CHECK = AIDefine.eTIMER.eAITIME,   // AI 換命令的時間
        }

        /// <summary>
        /// Timer keys by the state they hold the unit in.
        /// </summary>
        public enum StateID
        {
            BEING_WEAK = AIDefine.eTIMER.eIDLE_TIMER,   // 剛被打倒, 靜立
        }

        /// <summary>
        /// CurPosX/Y/Z, the CurPos getter and Behaviour fall back to defaults when this is null.
        /// TarPos, Scale, IsMoving, ModelR and the CurPos setter read it directly, so they need it
        /// to be set.
        /// </summary>
        public ActorBehaviourAdapter m_Behaviour;    //角色的本尊
        protected Creature.CCreature m_MyCreature = null;
        public Creature.CCreature MyCreature
        {
            get { return m_MyCreature; }
            set { m_MyCreature = value; }
        }

        public GameObject m_ActorObj = null;         //本尊

        //------AI的設定------
        public AICmdAdapter m_CurAIAdapter;
        /// <summary>
        /// Combat AI entry now in force. CheckAITimeOut reads its n_ACTION and n_LINK_HUNT, and
        /// ChangeAI replaces it.
        /// </summary>
        public AI_COMBAT m_CurAI;
        /// <summary>
        /// Current AI command code. MakeUpAI takes it from the first combat entry, and ChangeAI
        /// sets it to HATE_IDLE on a timeout.
        /// </summary>
        public int m_nAICmd;
        public int m_nSendCmdId;
        /// <summary>
        /// ID of the AI change row now in use. It starts as the adapter's nID, and ChangeAI moves
        /// it to the adapter's nNext on an e_Finish switch.
        /// </summary>
        public int m_nAIChangeId;
        public Vector3 m_vAtkPos;
        public ActorAtkCommand m_SendAtkCmd;

        //------計時器------
        protected Dictionary<int, CCountDownTimer> m_vTimer;

        //------被攻擊目標的時刻----
        private Creature.CCreature m_TargetCreature = null;
        public Creature.CCreature TargetCreature
        {
            get { return m_TargetCreature; }
            set { m_TargetCreature = value; }
        }

        /// <summary>
        /// Gives 0 when no creature is attached. DoAddBuffCmd uses it as both source and target ID.
        /// </summary>
        public long MyCreatureID
        {
            get
            {
                if (MyCreature == null) return 0;
                return MyCreature.ID;
            }
        }

        public long TrgCreatureID
        {
            get
            {
                if (TargetCreature == null) return 0;
                return TargetCreature.ID;
            }
        }
        //--------------------------

        //狀態的ID編號
        public override int CurStateID
        {
            // Gives -1 when there is no current state. The setter does nothing in that case.
            get
            {
                if (CurState == null)
                    return -1;
                return CurState.StateID;
            }
            set
            {
                if (CurState == null)
                    return;
                CurState.StateID = value;
            }
        }

        //-----要算單位的角度-----
        public bool m_bAdjusting = false;

        //-----為了讓模型的位置=Actor的座標位置 因為Actor位置在腳下 模型Pivot中 所以差2個單位-----
        public float CurPosX
        {
            // Reads localPosition, so the value is relative to the transform's parent. It is 0
            // when there is no behaviour.
            get
            {
                if (m_Behaviour == null)
                    return 0;
                return m_Behaviour.CachedTransform.localPosition.x;
            }
        }

        public float CurPosY
        {
            get
            {
                if (m_Behaviour == null)
                    return 0;
                return m_Behaviour.CachedTransform.localPosition.y;
            }
        }

        public float CurPosZ
        {
            get
            {
                if (m_Behaviour == null)
                    return 0;
                return m_Behaviour.CachedTransform.localPosition.z;
            }
        }

        public Vector3 CurPos
        {
            get
            {
                if (m_Behaviour == null)
                    return Vector3.zero;
                // The getter gives Vector3.zero without a behaviour, but the setter writes through
                // m_Behaviour with no check.
                return m_Behaviour.CachedTransform.localPosition;
            }
            set
            {
                m_Behaviour.CachedTransform.localPosition = value;
            }
        }

        public Vector3 TarPos
        {
            get { return m_Behaviour.TarPos; }
        }

        public float Scale
        {
            get
            {
                return m_Behaviour.CachedTransform.localScale.x;
            }
        }

        //是否在動
        public bool IsMoving
        {
            get { return m_Behaviour.IsMoving; }
        }

        //用模型的寬度求出union R
        public float ModelR
        {
            get
            {
                // Example: ModelW 4 gives R 4.8, and a move-speed effect of 1.5 scales it to 7.2,
                // which is kept. With an effect of 0 or less the rate stays 1. A ModelW of 3 gives
                // 3.6, which is raised to the 6 minimum.
                float R = m_Behaviour.ModelW * 1.2f;            //目前推測模型的w*1.2為R值
                float fRate = 1f;
                if (m_MyCreature != null)
                {
                    float fRateMoveSpeed = m_MyCreature.GetEffFloatValue((int)EffDef.eMoveSpd, 0);
                    if (fRateMoveSpeed > 0f)
                    {
                        fRate *= fRateMoveSpeed;
                    }
                }
                R *= fRate;
                //---最小範圍---
                if (R < 6f)
                    R = 6f;
                return R;

            }
        }

        /// <summary>
        /// Radius of the circle FlockPos samples: the look point is placed this far along +x from
        /// CurPos before it is rotated.
        /// </summary>
        [HideInInspector]
        public float m_fFlockR = 10f;

        //---是否使用跟蹤鎖定---只能鎖定一隻怪---因為有可能技能會傷到大家
        protected bool m_bLockTar = false;
        /// <summary>
        /// Only stores the flag; the machine itself never reads it.
        /// </summary>
        public bool IsLockTar
        {
            get { return m_bLockTar; }
            set { m_bLockTar = value; }
        }


        //
        public Actor3DBehaviour Behaviour
        {
            get
            {
                if (m_Behaviour == null)
                    return null;
                // Gives the inner Actor3DBehaviour held by the adapter, or null when there is no
                // adapter.
                return m_Behaviour.m_Behaviour;
            }
        }

        //
        protected bool m_bShowLog = true;                      //判斷是否要Show Log
        //----DIE FX-----
        public bool m_bShowDieFx = true;

        //---------Attribute End---------



        public DnmAIStateMachine()
        {
            // The timer table starts empty and MakeUpAI fills it. AttachTimer and SetTimer return
            // false if the table is null, so this creation must happen first.
            m_vTimer = new Dictionary<int, CCountDownTimer>();
            m_ActorObj = null;

            // Five flock slots, keyed by the rotation value FlockPos passes to
            // ComMethod.RotatePoint. A value of 0 marks the slot free; any other value is the ID
            // of the target it is reserved for.
            m_dicFlockPos = new Dictionary<int, long>();
            m_dicFlockPos.Add(0, 0);
            m_dicFlockPos.Add(180, 0);
            m_dicFlockPos.Add(240, 0);
            m_dicFlockPos.Add(270, 0);
            m_dicFlockPos.Add(295, 0);

            // Scratch list for FlockPos. Keys are gathered into it first and written in a second
            // loop, so m_dicFlockPos is not changed while it is being enumerated.
            m_vListKey = new List<int>();
        }


        /// <summary>
        /// Sets the shared pool to null rather than emptying it. Afterwards GetCreature returns
        /// null, GetAliveNum returns 0 and CheckLife returns early, and nothing in this class
        /// creates the pool again.
        /// </summary>
        public static void OnClear()
        {
            if (m_CreaturePool != null)
            {
                m_CreaturePool = null;	//清除
            }
        }


        //------狀態機------
        public virtual void Start()
        {

        }



        /// <summary>
        /// MyCreature must be set before this call, because its AIAction and AIChange are read
        /// below. Each AddState names the state to follow, giving the loop start → find target →
        /// fight → find target, while the weak and end states have no follow-up.
        /// </summary>
        public virtual void MakeUpAI()
        {
            //whatever begin with the start command, whatever end with the finish comman
            StateCreator.CState SS = new AIStateStart();
            Init(SS, this);	//delegate the control to sm

            AddState("AIStateStart", SS, "AIStateFindTarget");
            AddState("AIStateFindTarget", new AIStateFindTarget(), "AIStateFight");
            AddState("AIStateFight", new AIStateFight(), "AIStateFindTarget");
            AddState("AIStateWeak", new AIStateWeak(), string.Empty);
            AddState("AIStateBeatBack", new AIStateBeatBack(), "AIStateFindTarget");
            AddState("AIStateEnd", new AIStateEnd(), string.Empty);

            // Both timers are attached in a stopped state, so UpdateTimer skips them until they
            // are started. AttachTimer refuses a key it already has, so a second call here keeps
            // the first timers.
            CCountDownTimer IdleTimer = new CCountDownTimer(3);
            IdleTimer.IsStop = true;
            AttachTimer((int)AIDefine.eTIMER.eIDLE_TIMER, IdleTimer);


            //AI的時間, 會去判斷目前的狀態該做什麼
            CCountDownTimer AITimer = new CCountDownTimer(m_fConstAISec);
            AITimer.IsStop = true;
            AttachTimer((int)AIDefine.eTIMER.eAITIME, AITimer);


            //理論上怪物的AI只吃第一個特殊攻擊優先設定
            //search for the 1st step AI Setting
            m_CurAI = AIStateBaseFindTarget.Get_AICOMBAT(MyCreature.AIAction);
            if (m_CurAI != null)
            {
                m_nAICmd = m_CurAI.n_ACTION;
            }

            AICHANGE Temp = AIStateBaseFindTarget.Get_AICHANGE(MyCreature.AIChange);
            if (Temp != null)
            {
                // The adapter keeps its own combat entry, separate from m_CurAI.
                m_CurAIAdapter = new AICmdAdapter(Temp);
                m_CurAIAdapter.m_AICombat = m_CurAIAdapter.Get_AICOMBAT();

                m_nAIChangeId = m_CurAIAdapter.nID;
            }
        }


        //讓狀態 Move
        public override void OnNotify(int nNotifyType, int ParamX, int ParamY, float ParamF)
        {
            // Nothing is handled before a state exists. eRenewData reloads cached data through
            // OnLoadCache and is not passed on to the state; every other notification goes to the
            // current state.
            if (CurState == null)
                return;
            //---回溯---
            if (nNotifyType == (int)eNotify.eRenewData)
            {
                OnLoadCache();
                return;
            }
            CurState.OnNotify(nNotifyType, ParamX, ParamY, ParamF);
        }


        //更新狀況
        public virtual void OnNotifyUpdate()
        {
            //AI的暫停
            if (Pause)
                return;
            // The order matters. CheckLife can switch to the end state first. Timers, cooldowns,
            // buffs and hate only tick while the creature lives, but UpdateStatus still runs for a
            // dead creature so its end state can go on.
            if (m_Behaviour == null)
                return;
            if (MyCreature == null)         //還沒有有設定值
                return;
            if (!MyCreature.JoinGame)       //怪還沒有加入戰局
                return;

            //---生命檢查--- 
            CheckLife();

            //死後就不處理	
            bool IsDead = MyCreature.IsDead();
            if (!IsDead)
            {
                UpdateTimer();
                MyCreature.m_SkillCD.Update();
                MyCreature.m_BuffSet.TimerProcess();
                MyCreature.RefreshHateList();
            }
            UpdateStatus();
            //------ 拖曳觸發的時刻 -----
            long nActorID = m_Behaviour.ActorID;
            Creature.CCreature TempCre = MyCreature;
            if (TempCre != null)
            {
                if (TempCre.IsDead())
                    return;
                // Drag handling runs only when the player controller's moving ID is this actor,
                // its line renderer is enabled, and this unit is moving.
                if (Singleton<PlayCtrller>.Instance.m_n64MoveID == nActorID)
                {
                    if (Singleton<PlayCtrller>.Instance.m_MoveLineRender.enabled && IsMoving)
                    {
                        m_Behaviour.UpdateDrag();
                    }
                }
            }
        }

        //在進行狀態更新
        public override void UpdateStatus()
        {
            if (MyCreature == null)
                return;

            //如果死亡 或無敵 或 被頓住 就不管狀態機
            if (!MyCreature.IsDead())
            {
                // A living creature that is idle or dizzy freezes the state machine. A dead one
                // always reaches base.UpdateStatus.
                if (MyCreature.IsIdle())
                    return;
                if (MyCreature.IsDizzy())
                    return;
            }

            base.UpdateStatus();
        }


        //通知戰鬥介面更新
        public virtual void NotifyUpdateUI()
        {
        }


        /// <summary>
        /// 技能結束
        /// </summary>
        /// <param name="AtkCmd"></param>
        public virtual void OnSkillFinish(ActorAtkCommand AtkCmd)
        {
            if (MyCreature == null)
                return;

            if (AtkCmd == null)
                return;

            int nSkillID = 0;
            long nTrgActorID = 0;

            if (AtkCmd.SkillData != null)
            {
                nSkillID = AtkCmd.SkillData.n_ID;
                if (AtkCmd.SkillData.n_SKILL_TYPE == (int)SKILL_TYPE.STATE)
                {
                    if (MyCreature.m_BuffSet != null)
                        nTrgActorID = MyCreature.m_BuffSet.m_TrgActorID;
                }
            }
            // Applies the finished skill as a Buff command through DnmAIModule. For STATE skills
            // the target is the buff set's m_TrgActorID; otherwise the target is 0.
            int nRes = Singleton<DnmAIModule>.Instance.AddBuff(MyCreature, AtkCmd.SkillData, ActorCommandType.Buff, AtkCmd, nTrgActorID);
            if (nRes > 0)
            {
                // PrepareSkill goes back to the normal skill only when none of these holds: the
                // creature is casting, the skill is STATE type, a cut-in is playing, or the
                // finished skill is not the prepared one. Example: prepared 1001 and finished 1002
                // keeps 1001.
                bool bCanCD = true;
                if (MyCreature.Casting)
                {
                    bCanCD = false; //施法不重新設CD
                }
                else if (AtkCmd.SkillData.n_SKILL_TYPE == (int)SKILL_TYPE.STATE)
                {
                    bCanCD = false; //這個技能用在狀態後不重新設定
                }
                else if (Singleton<CutInController>.Instance.IsPlay)
                {
                    bCanCD = false; //只要Cut-In中 不重新設定CD
                }
                else if (nSkillID > 0 && MyCreature.PrepareSkill != null && nSkillID != MyCreature.PrepareSkill.n_ID)
                {
                    bCanCD = false; //這個技能不是要施放的技能
                }

                //---這個技能是否要進冷卻---
                if (bCanCD)
                {
                    MyCreature.PrepareSkill = MyCreature.GetNormalSkill();
                }
            }
            else
            {
                Debug.Log(string.Format(" Machine OnSkillFinish()--AddBuff = {0} ", nRes));
            }
            // The life bar and direction refresh happen whether or not AddBuff succeeded.
            if (m_Behaviour != null)
            {
                m_Behaviour.UpdateLifeBar();
                m_Behaviour.m_Behaviour.m_bUpdateDir = true;        //做完技能再更新角度
            }
        }

        //check the actor ID is available or not
        public void CheckLife()
        {
            //-------沒有創到-------
            if (m_Behaviour == null)
                return;

            //-------沒有設定成功-------
            long nActorID = m_Behaviour.ActorID;
            // Looks up the behaviour's ActorID in the pool rather than MyCreature. A dead creature
            // switches to the end state once; after that, CurState being AIStateEnd stops further
            // switches.
            if (m_CreaturePool == null)
                return;
            if (!m_CreaturePool.ContainsKey(nActorID))
            {
                Debug.Log("CheckLife()-------No ID = " + nActorID);
                return;
            }

            //-------查對目標的生命否存在-------
            Creature.CCreature TempCreature = m_CreaturePool[nActorID];
            if (TempCreature == null)
                return;

            bool IsDead = TempCreature.IsDead();
            if (!IsDead)
                return;

            //-------切換狀態-------
            if (CurState == null)
                return;

            if (CurState is AIStateEnd)
                return;

            //切換到END
            SwitchState(DnmAISTATE.e_STATE_END);
        }


        ///切換狀態
        public virtual void SwitchState(DnmAISTATE eState)
        {
            // Ends the current state, moves to the state registered under the chosen name, and
            // then runs one UpdateStatus. A value with no case still ends the current state and
            // updates it.
            if (CurState == null)
                return;
            CurState.End();
            switch (eState)
            {
                case DnmAISTATE.e_STATE_START:
                    {
                        CurState.ToNextState("AIStateStart");
                        break;
                    }
                case DnmAISTATE.e_STATE_FIND_TARGET:
                    {
                        CurState.ToNextState("AIStateFindTarget");
                        break;
                    }
                case DnmAISTATE.e_STATE_FIGHT:
                    {
                        CurState.ToNextState("AIStateFight");
                        break;
                    }
                case DnmAISTATE.e_STATE_ESCAPE:
                    {
                        CurState.ToNextState("AIStateEscape");
                        break;
                    }
                case DnmAISTATE.e_STATE_LEAVE:
                    {
                        CurState.ToNextState("AIStateLeave");
                        break;
                    }
                case DnmAISTATE.e_STATE_BEATBACK:
                    {
                        CurState.ToNextState("AIStateBeatBack");
                        break;
                    }
                case DnmAISTATE.e_STATE_END:
                    {
                        CurState.ToNextState("AIStateEnd");
                        break;
                    }
            }
            CurState.UpdateStatus();
        }

        /// <summary>
        /// 用來當怪物被打的時候要更新AI的內容
        /// </summary>
        /// <param name="nAtkID">攻擊是誰</param>
        /// <param name="nAddBase">增加基底仇恨值</param>
        public virtual void NotifyBeAtk(long nAtkID, int nAddBase)
        {
            //被物理 魔法攻擊 

            if (MyCreature == null)
                return;
            if (MyCreature.m_Attribute == null)
                return;

            // Initiative and the mech factor are always 0 here, so a hit only adds nAddBase to the
            // attacker's hate.
            int nAddInitiative = 0;
            float nMechFactor = 0f;

            //--------更新仇恨指數---------  -主動值-機會度
            MyCreature.UpdateHateList(nAtkID, nAddBase, nAddInitiative, nMechFactor);


        }


        //進行攻擊指令
        private void OnCommandDone()
        {
            Debug.Log("Command Done");
        }



        /// <summary>
        /// 得到creature的數
        /// </summary>
        /// <param name="nID">id</param>
        /// <returns></returns>
        public Creature.CCreature GetCreature(long nID)
        {
            // Returns null when the pool is gone, the ID is missing, or the stored entry is null.
            if (m_CreaturePool == null)
                return null;
            if (!m_CreaturePool.ContainsKey(nID))
                return null;

            Creature.CCreature Creature = m_CreaturePool[nID];
            if (Creature == null)
                return null;
            return Creature;
        }


        /// <summary>
        /// 亂數取得一個目標
        /// </summary>
        /// <returns>若沒有找到或沒有實體 都會回NULL</returns>
        public Creature.CCreature RandHateCre()
        {
            if (MyCreature == null)
                return null;
            // Walks the hate indices in the creature's random order and returns the first entry
            // that is in the pool, alive and has joined the game. It returns null if none
            // qualifies. It reads m_Attribute without a check.
            List<int> SortRand = MyCreature.GetRandHateIdxList();
            if (SortRand == null)
                return null;


            //---用DATAMAP來尋找與AI狀態機的數據---
            int nSortRandCount = SortRand.Count;
            for (int i = 0; i < nSortRandCount; i++)    //亂數搜尋是否有可存活目標
            {
                int nIndex = SortRand[i];
                HateData TempHateData = MyCreature.m_Attribute.m_ListHate.GetHateData(nIndex);	//怪有沒死亡 他有沒有加入戰場
                if (TempHateData == null)
                    continue;

                //查詢一下目標是否存在
                Creature.CCreature TempCre = GetCreature(TempHateData.m_nIdentify);
                if (TempCre == null)				//這表示該ID的怪已從怪清單中移走
                    continue;

                //-psp 只是資料是對的可以做歸戶的動作
                if (TempCre.IsDead())				//這1隻怪已經死翹翹 因為怪海戰術有可能觸發 所以不註記比較省 計算(缺點:浪費Global Memory)
                    continue;

                //-psp 只是資料是對的可以做歸戶的動作
                if (!TempCre.JoinGame)				//這1隻怪還沒有加入戰場 因為怪海戰術有可能觸發 所以不註記比較省 計算(缺點:浪費Global Memory)
                    continue;
                return TempCre;
            }
            return null;
        }


        //---------
        public HateData GetHateTarget()
        {
            if (MyCreature == null)
                return null;
            // If the top hate target has no machine, no creature, is dead or has not joined, it is
            // removed from the hate list. The same HateData is returned either way, so the caller
            // still gets the removed target this time.
            HateData HateTarget = MyCreature.GetHateTarget();
            if (HateTarget == null)
                return null;

            int TarCre = MyCreature.GetHateCount();
            bool bDelCre = false;

            DnmAIStateMachine TargetAI = Singleton<DnmAIModule>.Instance.GetAIMachine(HateTarget.m_nIdentify);
            if (TargetAI == null)
            {
                bDelCre = true;
            }
            else
            {
                if (TargetAI.MyCreature == null)
                    bDelCre = true;
                else if (TargetAI.MyCreature.IsDead())
                    bDelCre = true;
                else if (!TargetAI.MyCreature.JoinGame)			//就該殺走 不然會碰到, 無法反應的怪
                    bDelCre = true;
            }

            if (bDelCre)
            {
                MyCreature.RemoveHateData(HateTarget.m_nIdentify);
                TarCre = MyCreature.GetHateCount();
            }

            return HateTarget;

        }


        //---------Time DownCount---------
        public bool AttachTimer(int nID, CCountDownTimer NewTimer)
        {
            // Returns false for a missing table, a null timer or a key already present. It never
            // replaces an existing timer.
            if (m_vTimer == null)
                return false;

            if (NewTimer == null)
                return false;

            if (m_vTimer.ContainsKey(nID))
                return false;

            //加入
            m_vTimer.Add(nID, NewTimer);
            return true;
        }

        //取得Timer
        public CCountDownTimer GetTimer(int nID)
        {
            if (m_vTimer == null)
                return null;

            if (m_vTimer.ContainsKey(nID))
            {
                return m_vTimer[nID];
            }

            return null;

        }


        /// <summary>
        /// Example: SetTimer(eAITIME, 5) adds a new 5-second timer when none exists and returns
        /// AttachTimer's result. Otherwise it sets the existing timer's total to 5 and resets it.
        /// </summary>
        public bool SetTimer(int nID, float fSec)
        {
            if (m_vTimer == null)
                return false;

            CCountDownTimer TempCountDown = GetTimer(nID);
            if (TempCountDown == null)
            {
                return AttachTimer(nID, new CCountDownTimer(fSec));
            }
            else
            {
                TempCountDown.m_fSecTotal = fSec;
                TempCountDown.Reset();
            }
            return true;
        }

        //更新Timer
        public void UpdateTimer()
        {
            if (m_vTimer == null)
                return;

            // Only running timers are ticked. Each one is then sent to its handler by key; keys
            // with no case are just ticked.
            foreach (KeyValuePair<int, CCountDownTimer> item in m_vTimer)
            {
                if (item.Value == null)
                    continue;
                CCountDownTimer Timer = item.Value;

                if (Timer.IsStop)
                    continue;
                Timer.Update(-1);

                switch (item.Key)
                {
                    case (int)AIDefine.eTIMER.eIDLE_TIMER:
                        {
                            CheckIdle(Timer);
                        }
                        break;
                    case (int)AIDefine.eTIMER.eAITIME:
                        {
                            CheckAITimeOut(Timer);
                        }
                        break;
                    case (int)AIDefine.eTIMER.eMobRecover:
                        {
                            CheckMobRecover(Timer);
                        }
                        break;
                }

            }

        }


        //-------Timer的判斷-----


        public void CheckIdle(CCountDownTimer Timer)
        {
            if (Timer == null || MyCreature == null)
                return;

            // Once the idle timer has ended, an idle creature's m_bIdle flag is cleared.
            if (!Timer.IsEnd)
                return;

            if (MyCreature.IsIdle())
                MyCreature.m_Attribute.m_bIdle = false;
        }

        //怪守止動作時間
        public void CheckAITimeOut(CCountDownTimer Timer)
        {
            if (Timer == null)
                return;

            if (!Timer.IsEnd)
                return;

            if (MyCreature == null)
                return;

            //-------啥都沒有才改變AI-------
            if (m_CurAI == null)
            {
                // With no current entry, the fallback ID is AIAction modulo 100000. Example:
                // 1200345 gives 345, and ChangeAI then adds AI_PREFIX.ATK_ to it.
                ChangeAI(MyCreature.AIAction % 100000, AI_LINK.e_TimeOut);
                return;
            }
            else if (m_CurAI.n_ACTION == (int)AI_MACHINE.NOACTION)
                return;

            // A NOACTION entry keeps its place when the time runs out; any other entry follows its
            // n_LINK_HUNT link.
            ChangeAI(m_CurAI.n_LINK_HUNT, AI_LINK.e_TimeOut);
        }

        public void CheckMobRecover(CCountDownTimer Timer)
        {

        }


        //切換AI
        public bool ChangeAI(int nID, AI_LINK AILink)
        {
            // An ID of 0 or less, or one with no combat entry, returns false and changes nothing.
            if (nID <= 0)
                return false;

            AI_COMBAT NewAI = AIStateBaseFindTarget.Get_AICOMBAT((int)AI_PREFIX.ATK_ + nID);
            if (NewAI == null)
                return false;


            if (AILink == AI_LINK.e_Finish)
            {
                //是換命令應該是要給最後一次切換的下一個命令
                if (m_CurAI != null)
                {
                    // On e_Finish, the change row moves to the adapter's nNext only when the
                    // current entry's n_ID is 0.
                    if (m_CurAI.n_ID == 0 && m_CurAIAdapter != null)
                    {
                        m_nAIChangeId = m_CurAIAdapter.nNext;
                    }
                }
            }
            else if (AILink == AI_LINK.e_TimeOut)	//時間到就回歸待命
            {
                //---切換成hate的idle----
                m_nAICmd = (int)AI_MACHINE.HATE_IDLE;
            }

            m_CurAI = NewAI;
            // Every successful switch restarts the AI countdown at m_fConstAISec.
            SetTimer((int)AIDefine.eTIMER.eAITIME, m_fConstAISec);
            return true;

        }

        /// <summary>
        /// 某個陣營活存的怪數
        /// </summary>
        /// <param name="nFaction">陣營個體判斷</param>
        /// <param name="bSkipBoss">不算BOSS</param>
        /// <returns></returns>
        public static int GetAliveNum(int nFaction, bool bSkipBoss)
        {
            int nNum = 0;
            if (m_CreaturePool == null)
                return 0;

            foreach (KeyValuePair<long, Creature.CCreature> item in m_CreaturePool)
            {
                Creature.CCreature Creature = item.Value;
                if (Creature == null)
                    continue;
                //切換目標  -- 找同一陣營的大家
                if ((Creature.Faction & nFaction) <= 0)
                    continue;
                if (Creature.IsDead())
                    continue;
                if (Creature.WaitBornSec > 0)
                    continue;
                if (bSkipBoss && Creature.IsBoss)
                    continue;
                nNum++;
            }
            return nNum;
        }

        //----以下是地型緩送管理相關

        //---------嘗試利環境的戰場時間進行AI模型固化---------
        public Dictionary<int, long> m_dicFlockPos;
        protected List<int> m_vListKey;

        /// <summary>
        /// 被動技能的判斷
        /// </summary>
        public void DoPassiveSkill()
        {
            if (MyCreature == null)
                return;
            List<int> SkillList = MyCreature.PassiveSkillList;
            if (SkillList == null)
                return;
            if (SkillList.Count <= 0)
                return;

            DoListSkillBuff(SkillList);
        }


        /// <summary>
        /// 把技能表的技能給打出去
        /// </summary>
        /// <param name="GetSkillList"></param>
        public void DoListSkillBuff(List<int> GetSkillList)
        {
            if (GetSkillList == null)
                return;

            int nListLen = GetSkillList.Count;
            for (int i = 0; i < nListLen; ++i)
            {
                int nSkillId = GetSkillList[i];
                if (nSkillId <= 0)
                    continue;

                // Each ID is turned to its half form and back to a full ID at LVL10, then applied
                // for 99999 seconds.
                nSkillId = ConstDataUtil.FullToHalf(nSkillId);
                int nFullSkillId = ConstDataUtil.HalfToFull(nSkillId, (int)ACT_LEVEL.LVL10);
                DoAddBuffCmd(nFullSkillId, 99999);
            }
        }

        /// <summary>
        /// 加入debuff
        /// </summary>
        /// <param name="nFullSkillID"></param>
        public void DoAddBuffCmd(int nFullSkillID, float fEffSec)
        {
            if (nFullSkillID <= 0)
                return;
            //監視者
            DnmAIStateMachine TargetMachine = this;

            if (TargetMachine == null)
                return;

            // The loaded skill's n_DURATION is overwritten with the requested seconds, cut to an
            // int.
            SKILL_DATA SkillData = DnmAIModule.LoadSkillData(nFullSkillID);
            if (SkillData == null)
                return;

            //實際生效時間
            SkillData.n_DURATION = (int)fEffSec;

            //空目標
            List<stNormalAtkInfo> TargetList = new List<stNormalAtkInfo>();

            //使用攻擊指令包裝 -
            ActorAtkCommand AtkCmd = new ActorAtkCommand()
            {
                SourceID = TargetMachine.MyCreatureID,		//誰來放的
                FX = SkillData.n_FX,						//這個技能播什麼FX
                commandType = ActorCommandType.NormalAttack,	//實際指令的類型
                TargetList = TargetList,						//目標Table
                SourcePos = TargetMachine.CurPos,			//Source的位置
                MyTarID = TargetMachine.MyCreatureID,	//Boss打Boss
                SkillData = SkillData,						//技能Data
                HitIdx = 1,
                HitType = 10,
            };


            //技能次序
            Singleton<DnmAIModule>.Instance.AddBuff(TargetMachine.MyCreature, AtkCmd.SkillData, ActorCommandType.Buff, AtkCmd, 0);
        }



        /// <summary>
        /// 角度轉頭法
        /// </summary>
        /// <param name="nID"></param>
        /// <returns></returns>
        public Vector3 FlockPos(long nID)
        {
            //----砍掉重練---- 半波戰場

            DnmAIStateMachine TempMachine = Singleton<DnmAIModule>.Instance.GetAIMachine(nID);
            // An unknown target ID makes the unit keep its current position.
            if (TempMachine == null)
                return CurPos;

            // -1 means no slot was chosen. It cannot be 0, because 0 is a valid slot key.
            int nIndex = -1; //設定陣列的下標，隨意製定好它為"-1"
            // Negative means no distance yet; squared distances are never negative.
            float minDir = -1f; //用Distance去判斷優先哪一邊先做為次要配置點
            Vector3 MainPos = Vector3.zero;	//選定為最佳地點
            // Refers to the target's creature, not this unit's.
            bool IsLegendary = TempMachine.MyCreature.IsBoss; //判斷是否為傳奇怪

            //先清除之前的ID記錄
            m_vListKey.Clear();

            //更新一下各自配置的座標動態
            foreach (KeyValuePair<int, long> item in m_dicFlockPos)
            {
                // Slots held for this target are released before choosing, so the target can get a
                // different slot this time.
                if (item.Value == nID)
                {
                    m_vListKey.Add(item.Key);
                }
            }

            //List的預算就更新了
            for (int i = 0; i < m_vListKey.Count; i++)
            {
                int nDirTemp = m_vListKey[i];
                m_dicFlockPos[nDirTemp] = 0; //最後設為0，確認配置不代表使用
            }

            // 找到視線座標來計算 > 先計算出那個方向會看到整個怪群 > 再去找自己適合的角度 ( 最近的那個方向 ) > 衍生找目標跟著才會有意義  > 再判斷該角度找衍生點 ( 要偏移R的量太多，就不"跟隨"到目標那個點了 ) > 我們就站原地不動

            Vector3 tempPos = CurPos;
            //-----創造計算的Look座標-----
            tempPos.x += m_fFlockR;

            //遍巡一次有用的info
            foreach (KeyValuePair<int, long> item in m_dicFlockPos)
            {
                //-----跳過被BOSS Vive的位置-----
                if (IsLegendary)
                {
                    //---14:00與0:00為最主要的兩個點---
                    if (item.Key != 0 && item.Key != 180)
                    {
                        //---不能用的座標直接跳掉---
                        continue;
                    }
                }
                else
                {
                    if (item.Value != 0 && item.Value != nID)
                    {
                        //---不能用的座標直接跳掉---
                        continue;
                    }
                }

                //-----真正的座標-----
                Vector3 curPos = ComMethod.RotatePoint(CurPos, item.Key, tempPos);			//算出那個目標的位置
                //---不是畫面的點直接放棄---
                if (!Actor3DBehaviour.CheckInViewPort(curPos))
                    continue;

                // Squared distance is enough for comparing. Example: points at 9 and 16 pick the
                // first.
                float Dis = Vector3.SqrMagnitude(curPos - TempMachine.CurPos);	//這是D1

                //---靜止狀態就要考慮過重疊的問題---
                if (!IsMoving && !IsLegendary)
                {
                    long MobID = 0;
                    // Only when this unit stands still and the target is not a boss: points that
                    // CheckDoublePic reports as overlapping within the target's ModelR are
                    // skipped.
                    bool bConflict = DnmAIModule.CheckDoublePic(curPos, TempMachine.ModelR, nID, out MobID);
                    if (bConflict)
                        continue;
                }


                if (minDir < 0)
                {
                    minDir = Dis;
                    MainPos = curPos;
                    nIndex = item.Key;
                }
                else if (minDir > Dis)
                {
                    minDir = Dis;
                    MainPos = curPos;
                    nIndex = item.Key;
                }
            }

            // The nearest usable point is reserved for this target and returned. If no point
            // survived the checks, the unit stays where it is.
            if (nIndex >= 0 && m_dicFlockPos.ContainsKey(nIndex))
            {
                m_dicFlockPos[nIndex] = nID;                //這點被安全配置掉
                return MainPos;
            }
            else
                return CurPos;
        }
    }


}

/// <summary>
/// 怪物的AI狀態機
/// </summary>
public class DnmMachineJoinMob : DnmAI.DnmAIStateMachine
{
    /// <summary>
    /// Defaults to false, so OnNotifyUpdate starts by running only OverrideUpdate. It becomes true
    /// once the creature is inside the viewport, and from then on the base update runs.
    /// </summary>
    public bool m_bRunBaseUpdate;
    public DnmMachineJoinMob()
        : base()
    {
    }
    // 生成AI控制系統
    public override void MakeUpAI()
    {
        // With no creature attached, JoinType stays 0, which takes the else branch and selects the
        // move-join start state.
        int nJoinType = 0;
        if(MyCreature != null)
        {
            nJoinType = MyCreature.JoinType;
        }
        StateCreator.CState Stage0;
        // The chosen start state is also passed to Init, so it becomes the entry state. Both start
        // variants lead next to AIStateFindTarget.
        if( nJoinType == (int)CConstant.ENUM_CONFIG.JOINTYPE_JUMP1 )
        {
            Stage0 = new DnmAI.AIStateStartJumpJoin();
            this.Init( Stage0, this );
            AddState( "AIStateStartJumpJoin", Stage0, "AIStateFindTarget" );
        }
        else
        {
            Stage0 = new DnmAI.AIStateStartMoveJoin();
            this.Init( Stage0, this );
            AddState( "AIStateStartMoveJoin", Stage0, "AIStateFindTarget" );
        }
        // Each AddState gives a state name, the state object and the name of the state it moves on
        // to. AIStateWeak and AIStateEnd are given an empty successor.
        AddState( "AIStateFindTarget", new DnmAI.AIStateFindTarget(), "AIStateFight" );
        AddState( "AIStateFight", new DnmAI.AIStateFight(), "AIStateFindTarget" );
        AddState( "AIStateMoveTouch", new DnmAI.AIStateMoveTouch(), "AIStateFindTarget" );
        AddState( "AIStateWeak", new DnmAI.AIStateWeak(), string.Empty );
        AddState( "AIStateBeatBack", new DnmAI.AIStateBeatBack(), "AIStateFindTarget" );
        AddState( "AIStateEnd", new DnmAI.AIStateEnd(), string.Empty );
        //  Timer倒數
        CCountDownTimer WeakTimer = new CCountDownTimer( (float)CConstant.ENUM_CONFIG.WEAK_SEC );
        // Both countdown timers are attached in a stopped state under their DnmCountDown keys.
        // They are registered even when no creature is present.
        WeakTimer.IsStop = true;
        this.AttachTimer( (int)DnmAI.DnmCountDown.e_Count_WeakTime, WeakTimer );
        CCountDownTimer AIActTimer = new CCountDownTimer( DnmAI.DnmAIStateMachine.m_fConstAISec );  // 改成和程式更新時間一樣
        AIActTimer.IsStop = true;
        this.AttachTimer( (int)DnmAI.DnmCountDown.e_Count_AIAction, AIActTimer );
        // Without a creature, the state graph and timers exist, but no starting combat AI or
        // AI-change adapter is loaded.
        if( MyCreature == null )
        {
            return;
        }
        // 讀取起始的AI
        m_CurAI = DnmAI.AIStateBaseFindTarget.Get_AICOMBAT( MyCreature.AIAction );
        if( m_CurAI != null )
        {
            // m_nAICmd is set only when the creature's AIAction resolves to combat data; otherwise
            // it keeps its previous value.
            m_nAICmd = m_CurAI.n_ACTION;    // 目標AI
        }
        AICHANGE aiChange = DnmAI.AIStateBaseFindTarget.Get_AICHANGE( MyCreature.AIChange );
        if( aiChange != null )
        {
            // The adapter wraps the AI-change record. Its combat data is resolved once here and
            // its id is stored for later comparison.
            m_CurAIAdapter = new AICmdAdapter( aiChange );
            m_CurAIAdapter.m_AICombat = m_CurAIAdapter.Get_AICOMBAT();
            m_nAIChangeId = m_CurAIAdapter.nID; // 目標AIChange ID
        }
    }
    public override void OnNotifyUpdate()
    {
        if ( m_bRunBaseUpdate == false )
        {
            OverrideUpdate();
            return;
        }
        base.OnNotifyUpdate();
    }
    /// <summary>
    /// 在視窗外也持續更新hp值, 進視窗時才開啟running和狀態
    /// </summary>
    public void OverrideUpdate()
    {
        if ( Pause )
        {
            return;
        }
        if ( m_Behaviour == null )
        {
            return;
        }
        if ( MyCreature == null )
        {
            return;
        }
        if ( MyCreature.IsDead() )
        {
            return;
        }
        // CheckLife runs only after the creature has joined the game. Timers and status keep
        // updating off screen regardless.
        if ( MyCreature.JoinGame )
        {
            this.CheckLife();
        }
        UpdateTimer();
        UpdateStatus();
        // On the first update that finds the position in view, JoinGame and m_bRunBaseUpdate are
        // set, so later notifications go to the base update.
        bool bResult = Actor3DBehaviour.CheckInViewPort( CurPos );
        if ( bResult )
        {
            MyCreature.JoinGame = true;
            m_bRunBaseUpdate = true;
        }
    }
}

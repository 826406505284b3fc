/*
 * Runs AI for PVP fighters. MakeUpAI builds a start state that leads to automatic enemy search,
 * which alternates with fighting. Beat-back returns to search, while the weak and end states have
 * no successor. SwitchState ends the current state and jumps by name to the state matching the
 * enum value. OnNotifyUpdate either runs the base update or a reduced update that only ticks
 * timers and status until the creature appears in the viewport.
 */
using System;
using UnityEngine;
using DnmAI;

public class DnmMachinePVP : DnmAIStateMachine
{
    //   修正AI狀態機會重置的記憶體
    public bool m_bRunBaseUpdate = true;

    public DnmMachinePVP()
        : base()
    {
    }
    // 生成AI控制系統
    public override void MakeUpAI()
    {
        // 進場
        string StateName = "AIStateStart";
        StateCreator.CState Stage0 = new AIStateStart();
        Init( Stage0, this );
        // The start state is passed to both Init and AddState, making it the entry point of the
        // graph.
        AddState( StateName, Stage0, "AIStateFindEnemyAuto" );

        AddState( "AIStateFindEnemyAuto", new AIStateFindEnemyAuto(), "AIStateFight" );
        AddState( "AIStateFight", new AIStateFight(), "AIStateFindEnemyAuto" );
        AddState( "AIStateWeak", new AIStateWeak(), String.Empty );
        AddState( "AIStateBeatBack", new AIStateBeatBack(), "AIStateFindEnemyAuto" );
        AddState( "AIStateEnd", new AIStateEnd(), string.Empty ); //Game Set 的狀態機
    }
    public override void SwitchState( DnmAISTATE eState )
    {
        if ( CurState == null )
        {
            // With no current state nothing happens at all, not even End or UpdateStatus.
            return;
        }
        // End always runs first. An enum value with no case here, such as weak, still ends the
        // current state and then calls UpdateStatus on it without any transition.
        CurState.End();
        switch ( eState )
        {
            case DnmAISTATE.e_STATE_START:
                {
                    CurState.ToNextState( "AIStateStart" );
                    break;
                }
            case DnmAISTATE.e_STATE_FIND_NEAR_ENEMY_AUTO:
                {
                    CurState.ToNextState( "AIStateFindEnemyAuto" );
                    break;
                }
            case DnmAISTATE.e_STATE_FIGHT:
                {
                    CurState.ToNextState( "AIStateFight" );
                    break;
                }
            case DnmAISTATE.e_STATE_BEATBACK:
                {
                    CurState.ToNextState( "AIStateBeatBack" );
                    break;
                }
            case DnmAISTATE.e_STATE_END:
                {
                    CurState.ToNextState( "AIStateEnd" );
                    break;
                }
        }
        CurState.UpdateStatus();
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
        // Unlike the mob machine, there is no life check here; only timers and status advance
        // while the creature is off screen.
        UpdateTimer();
        UpdateStatus();
        // Entering the viewport switches the creature into the game and hands later updates to the
        // base class.
        bool bResult = Actor3DBehaviour.CheckInViewPort( CurPos );
        if ( bResult )
        {
            MyCreature.JoinGame = true;
            m_bRunBaseUpdate = true;
        }
    }
}

/*
 * Runs the healer variant of the player machine. It uses the same start-state choice as its base
 * class, including the support-walk reduced update. It builds a single graph around
 * AIStateFindCure for clone and non-clone characters alike. SwitchState maps
 * e_STATE_FIND_NEAR_CURE to that state. Its own OverrideUpdate only ticks timers and status and
 * enables the full update once in view.
 */
using UnityEngine;
using DnmAI;

/// <summary>
/// 主控角的AI控制系統
/// </summary>
public class DnmMachinePriest : DnmMachinePlayer
{
    public DnmMachinePriest()
        : base()
    {
    }
    public override void MakeUpAI()
    {
        string aiState = "AIStateStart";
        StateCreator.CState NextState = new AIStateStart();
        if( MyCreature.m_Attribute.m_nIndex == (int)CConstant.ENUM_EDITOR.SUPPORT_WALK )
        {
            // Same as the base class: support-walk characters start in reduced-update mode until
            // they enter the viewport.
            m_bRunBaseUpdate = false;
            aiState = "AIStateSupportStartMoveJoin";
            NextState = new AIStateSupportStartMoveJoin();
        }

            // No clone check here; every priest gets the same cure-search graph, with fight,
            // move-touch and beat-back all returning to AIStateFindCure.
            Init( NextState, this );
            AddState( aiState, NextState, "AIStateFindCure" );
            AddState( "AIStateFindCure", new AIStateFindCure(), "AIStateFight" );
            AddState( "AIStateFight", new AIStateFight(), "AIStateFindCure" );
            AddState( "AIStateMoveTouch", new AIStateMoveTouch(), "AIStateFindCure" );
            AddState( "AIStateWin", new AIStateWin(), string.Empty );
            AddState( "AIStateLeave", new AIStateLeave(), string.Empty );
            AddState( "AIStateBeatBack", new AIStateBeatBack(), "AIStateFindCure" );
            AddState( "AIStateEnd", new AIStateEnd(), string.Empty );
    }
    public override void SwitchState( DnmAISTATE eState )
    {
        if ( CurState == null )
        {
            return;
        }
        CurState.End();
        switch ( eState )
        {
            case DnmAISTATE.e_STATE_START:
                {
                    CurState.ToNextState( "AIStateStart" );
                    break;
                }
            // e_STATE_FIND_NEAR_ENEMY has no case here, so requesting it only ends the current
            // state and then refreshes it.
            case DnmAISTATE.e_STATE_FIND_NEAR_CURE:
                {
                    CurState.ToNextState( "AIStateFindCure" );
                    break;
                }
            case DnmAISTATE.e_STATE_FIGHT:
                {
                    CurState.ToNextState( "AIStateFight" );
                    break;
                }
            case DnmAISTATE.e_STATE_WIN:
                {
                    CurState.ToNextState( "AIStateWin" );
                    break;
                }
            case DnmAISTATE.e_STATE_LEAVE:
                {
                    CurState.ToNextState( "AIStateLeave" );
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
            // The call resolves to this class's OverrideUpdate, not DnmMachinePlayer's. The
            // off-screen move command, pool registration and passive skill do not run for priests.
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
        UpdateTimer();
        UpdateStatus();
        bool bResult = Actor3DBehaviour.CheckInViewPort( CurPos );
        if ( bResult )
        {
            MyCreature.JoinGame = true;
            m_bRunBaseUpdate = true;
        }
    }
}

/*
 * Runs AI for player-side characters. MakeUpAI picks a normal or support-walk start state;
 * support-walk also switches the machine into the reduced off-screen update. It then builds one of
 * two graphs: clone models search with AIStateFindEnemyAuto, and other characters search with
 * AIStateFindEnemy and also get AIStateMoveTouch. While off screen and idle, OverrideUpdate keeps
 * issuing move commands. Once the creature is in view, it enables the full update, registers the
 * creature in m_CreaturePool and runs its passive skills.
 */
using UnityEngine;
using DnmAI;

/// <summary>
/// 主控角的AI控制系統
/// </summary>
public class DnmMachinePlayer : DnmAI.DnmAIStateMachine
{
    //   修正AI狀態機會重置的記憶體
    public bool m_bRunBaseUpdate = true;

    public DnmMachinePlayer()
        : base()
    {
    }
    public override void MakeUpAI()
    {
        string aiState = "AIStateStart";
        StateCreator.CState NextState = new AIStateStart();
        // Support-walk characters enter through AIStateSupportStartMoveJoin, registered under that
        // name, instead of AIStateStart.
        if( MyCreature.m_Attribute.m_nIndex == (int)CConstant.ENUM_EDITOR.SUPPORT_WALK )
        {
            m_bRunBaseUpdate = false;
            aiState = "AIStateSupportStartMoveJoin";
            NextState = new AIStateSupportStartMoveJoin();
        }

        // Clone models get the auto-search graph without AIStateMoveTouch. Both branches share the
        // win, leave and end states, which have no successor.
        if( MyCreature.IsCloneModel )
		{
			Init( NextState, this );
	        AddState( aiState, NextState, "AIStateFindEnemyAuto" );
	        AddState( "AIStateFindEnemyAuto", new AIStateFindEnemyAuto(), "AIStateFight" );
            AddState( "AIStateFight", new AIStateFight(), "AIStateFindEnemyAuto" );
	        AddState( "AIStateWin", new AIStateWin(), string.Empty );
	        AddState( "AIStateLeave", new AIStateLeave(), string.Empty );
            AddState( "AIStateBeatBack", new AIStateBeatBack(), "AIStateFindEnemyAuto" );
			AddState( "AIStateEnd", new AIStateEnd(), string.Empty ); //Game Set 的狀態機
		}
		else
		{
            Init( NextState, this );
            AddState( aiState, NextState, "AIStateFindEnemy" );
            AddState( "AIStateFindEnemy", new AIStateFindEnemy(), "AIStateFight" );
            AddState( "AIStateFight", new AIStateFight(), "AIStateFindEnemy" );
            AddState( "AIStateMoveTouch", new AIStateMoveTouch(), "AIStateFindEnemy" );
            AddState( "AIStateWin", new AIStateWin(), string.Empty );
            AddState( "AIStateLeave", new AIStateLeave(), string.Empty );
            AddState( "AIStateBeatBack", new AIStateBeatBack(), "AIStateFindEnemy" );
            AddState( "AIStateEnd", new AIStateEnd(), string.Empty ); //Game Set 的狀態機
			
		}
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
            // Only e_STATE_FIND_NEAR_ENEMY is mapped, to AIStateFindEnemy, a state that only the
            // non-clone graph registers.
            case DnmAISTATE.e_STATE_FIND_NEAR_ENEMY:
                {
                    CurState.ToNextState( "AIStateFindEnemy" );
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
        // UpdateStatus runs on whatever CurState is after the transition, or on the same ended
        // state if the enum value had no case.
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
        UpdateTimer();
        UpdateStatus();
        bool bResult = Actor3DBehaviour.CheckInViewPort( CurPos );
        if ( bResult )
        {
            MyCreature.JoinGame = true;
            m_bRunBaseUpdate = true;
            // 使用者身上被動技能 : 動多少下再回血
            long nCID = MyCreatureID;
            // The check keeps the same creature id from being added to the pool twice.
            if ( m_CreaturePool.ContainsKey( nCID ) == false )
            {
                m_CreaturePool.Add( nCID, this.MyCreature );
            }
            // Passive skills are started on the update where the creature is found in view, right
            // after it joins the game.
            DoPassiveSkill();
        }
        else
        {
            // Only an idle creature that is not in the dead state gets a new move command, so an
            // ongoing move is not restarted every update.
            if ( IsMoving == false && CurStateID != (int)DnmAISTATE.e_STATE_DEAD )
            {
                // 沒有正在移動則繼續去爬
                Vector2 vPos = new Vector2( Singleton<DnmFightModule>.Instance.m_fSupportX + 3.0f, CurPosZ );
                ActorMoveCommand moveCmd = new ActorMoveCommand();
                moveCmd.commandType = ActorCommandType.Move;
                moveCmd.targetPosition = vPos;
                m_Behaviour.DoCmd( moveCmd );
            }
        }
    }
}

/*
 * Swaps a creature's model when a script action runs. It looks up the creature's AI machine by id
 * and acts only if the machine and its creature exist and the creature is alive. If the machine is
 * a boss machine, it first saves the boss's current avatar. It then writes the new model id and
 * forces the machine into the escape state. CreateObject copies both fields, so every clone
 * targets the same creature and model.
 */
using Module_Syntax;

/// <summary>
/// 藉由劇本改變Avatar
/// </summary>
public class ActChangeAvatar : CSyntax_Action
{
    public int m_nModelID;
    public long m_nCreId;
    public ActChangeAvatar( long nCreID, int nModel )
    {
        m_nCreId = nCreID;
        m_nModelID = nModel;
    }

    // 復製自己
    public override CSyntaxItem CreateObject()
    {
        CSyntaxItem clone = new ActChangeAvatar( m_nCreId, m_nModelID );
        return clone;
    }

    // Action
    public override int Action( System.IntPtr Ptr, long nExtraID )
    {
        // A model id of zero or less means there is nothing to switch to. Every early exit returns
        // 0; only a completed swap returns 1.
        if ( m_nModelID <= 0 )
        {
            return 0;
        }
        DnmAI.DnmAIStateMachine myMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine( m_nCreId );
        if ( myMachine == null )
        {
            return 0;
        }
        if ( myMachine.MyCreature == null )
        {
            return 0;
        }
        if ( myMachine.MyCreature.IsDead() )
        {
            return 0;
        }
        if ( myMachine is DnmMachineBoss )
        {
            DnmMachineBoss bossMachine = myMachine as DnmMachineBoss;
            if ( bossMachine != null && bossMachine.m_BossData != null )
            {
                // The boss's current avatar is copied into m_PreAvatar before FullID changes, so
                // the earlier appearance stays available after the swap.
                bossMachine.m_BossData.m_PreAvatar = new Creature.CAvatar();
                bossMachine.m_BossData.m_PreAvatar.CopyData( bossMachine.m_BossData.m_Avatar );
            }
        }
        myMachine.MyCreature.FullID = m_nModelID;
        myMachine.SwitchState( DnmAISTATE.e_STATE_ESCAPE );
        return 1;
    }
}

/*
 * Pairs a creature reference with a used flag, starting empty and unused.
 */
using UnityEngine;
using Creature;

public class CStartPos
{
    public CCreature m_Creature;
    public bool m_bUsed;

    public CStartPos()
    {
        m_Creature = null;
        m_bUsed = false;
    }
}

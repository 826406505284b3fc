/*
 * Plain data holder for one actor's saved unique ID, HP and SP total.
 */
using System;
using Galnevia.Common;

public class ActorSaveData
{
    public Int64 m_nUniqueID;
    public int m_nHP;//生命力
    public int m_nSpPoints;//斬魄刀累積量
    public ActorSaveData()
    {
    }
}

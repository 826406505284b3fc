/*
 * BranchItem wraps a BRANCH row together with a progress count. BranchModule keeps an id-to-item
 * map, which GetBranchDataById reads and which returns null for unknown ids.
 */
using System.Collections.Generic;

using DivinaMProtocol;
using DivinaMProtocol.Card;
using Galnevia.Common;
using DivinaMProtocol.Common;


public class BranchItem
{
    public BRANCH dataRef;
    //0 - no open
    //n - req times
    public int progress;

    public BranchItem( BRANCH data )
    {
        dataRef = data;
    }
}
	
public class BranchModule : ModuleBase<BranchModule>
{
    List<BranchItem> branchLis;
    Dictionary<int, BranchItem> branchDataMap;

    public BranchModule()
    {
        
    }
	
    public override void Initialize ()
    {
        branchDataMap = new Dictionary<int, BranchItem>();
    }

    public override void Startup ()
    {
    }

    void BranchListHandler(object data)
    {
        CardListRes res = (CardListRes)data;
    }

    /// <summary>
    /// Initialize must run first, because the map is created there and not in the constructor.
    /// </summary>
    public BranchItem GetBranchDataById( int id )
    {
        return branchDataMap.ContainsKey( id ) ? branchDataMap[id] : null;
    }

    List<BranchItem> CreateBranchList()
    {
        List<BranchItem> list = new List<BranchItem>();

        return list;
    }
}

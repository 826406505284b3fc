/*
 * Treasure search request with no fields beyond a constant GetDBflag value.
 */
namespace DivinaMProtocol.SearchTreasure
{
    public class TreasureInvestigateReq : GameServerReq
    {
        public override long GetDBflag()
        {
            return 274877907080L;
        }
    }
}

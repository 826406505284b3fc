/*
 * Territory state request that adds nothing to GameServerReq.
 */
namespace DivinaMProtocol.Territory
{
    public class TerritoryInfoReq : GameServerReq
    {
    }
}

/*
 * World tree state request that adds nothing to GameServerReq.
 */
namespace DivinaMProtocol.WorldTree
{
    public class GetWorldTreeInfoReq : GameServerReq
    {
    }
}

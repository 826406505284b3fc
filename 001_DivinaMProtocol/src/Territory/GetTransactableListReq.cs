/*
 * Request for exchange offers that adds nothing to GameServerReq.
 */
namespace DivinaMProtocol.Territory
{
    public class GetTransactableListReq : GameServerReq
    {
    }
}

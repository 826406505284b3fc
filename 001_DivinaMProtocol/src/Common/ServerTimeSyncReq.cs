/*
 * Time-sync request that adds nothing to GameServerReq and does not override GetDBflag.
 */
namespace DivinaMProtocol.Common
{
    public  class ServerTimeSyncReq : GameServerReq
    {
    }
}

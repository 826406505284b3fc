/*
 * Request to refresh the transfer rate, with GetDBflag returning 64.
 */
namespace DivinaMProtocol.WorldTree
{
    public class RefreshTransferRateReq : GameServerReq
    {
        public override long GetDBflag()
        {
            return 64L;
        }
    }
}

/*
 * Request for the current treasure state, with only a constant GetDBflag.
 */
namespace DivinaMProtocol.SearchTreasure
{
    public class TreasureStatusCheckReq : GameServerReq
    {
        public override long GetDBflag()
        {
            return 481036337152L;
        }
    }
}

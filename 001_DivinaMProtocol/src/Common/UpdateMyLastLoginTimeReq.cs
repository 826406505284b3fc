/*
 * Request to update the player's last login time; GetDBflag returns long.MaxValue.
 */
using DivinaMProtocol.Common;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public class UpdateMyLastLoginTimeReq : GameServerReq
    {
        public override long GetDBflag()
        {
            return long.MaxValue;
        }
    }
}

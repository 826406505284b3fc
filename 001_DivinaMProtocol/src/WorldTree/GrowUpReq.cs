/*
 * Grow-up request with no fields, only a constant GetDBflag value.
 */
using JsonFx.Json;

namespace DivinaMProtocol.WorldTree
{
    public class GrowUpReq : GameServerReq
    {
		public override long GetDBflag()
		{
			return 5497558138984L;
		}
    }
}

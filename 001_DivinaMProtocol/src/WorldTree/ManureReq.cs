/*
 * Manure request with no fields, only a constant GetDBflag value.
 */
namespace DivinaMProtocol.WorldTree
{
    public class ManureReq : GameServerReq
    {
		public override long GetDBflag()
		{
			return 5497558138952L;
		}
    }
}

/*
 * Request sending one cheat-code text under key a; GetDBflag returns long.MaxValue.
 */
using DivinaMProtocol.Common;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public class CheatCodeReq : GameServerReq
    {
		[JsonName("a")]
		public string m_sContent;

		public override long GetDBflag()
	    {
            return long.MaxValue;
	    }
    }
}

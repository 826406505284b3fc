/*
 * Request to activate one talent by ID, sent under key a.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Talent
{
    public  class ActiveTalentReq : GameServerReq
    {
        [JsonName("a")]
		public int talentID;
		
		public override long GetDBflag()
		{
			return 8L;
		}
    }
}

/*
 * Response carrying one talent ID as an int under key a.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Talent
{
    public class ActiveTalentRes : GameServerRes
    {
		[JsonName("a")]
		public int talentID;
    }
}

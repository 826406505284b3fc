/*
 * Transfer result: a success flag under key a and the transfer rate under b.
 */
using JsonFx.Json;

namespace DivinaMProtocol.WorldTree
{
    public class TransferLeaderSkillRes : GameServerRes
    {
		[JsonName("a")]
		public bool IsSuccess;
		[JsonName("b")]
		public int TransRate;
    }
}

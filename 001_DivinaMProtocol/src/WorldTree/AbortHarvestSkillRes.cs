/*
 * Response carrying a WorldTreeInfo under key a.
 */
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.WorldTree
{
    public class AbortHarvestSkillRes : GameServerRes
    {
		[JsonName("a")]
		public WorldTreeInfo Info;
    }
}

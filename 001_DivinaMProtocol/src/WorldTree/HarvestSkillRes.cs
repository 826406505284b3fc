/*
 * Response carrying a WorldTreeInfo under key a after a skill harvest.
 */
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.WorldTree
{
    public class HarvestSkillRes : GameServerRes
    {
		[JsonName("a")]
		public WorldTreeInfo Info;
    }
}

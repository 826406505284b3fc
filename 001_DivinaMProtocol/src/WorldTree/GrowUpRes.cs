/*
 * Grow-up result: the tree state under key a and a WorldTreeSuccessType under b.
 */
using JsonFx.Json;

namespace DivinaMProtocol.WorldTree
{
    public class GrowUpRes : GameServerRes
    {
		[JsonName("a")]
		public WorldTreeInfo Info;
		[JsonName("b")]
		public WorldTreeSuccessType SuccessType;
    }
}

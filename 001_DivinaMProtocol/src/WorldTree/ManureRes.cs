/*
 * Manure result: a WorldTreeSuccessType under key a and Energy under b.
 */
using JsonFx.Json;

namespace DivinaMProtocol.WorldTree
{
    public class ManureRes : GameServerRes
    {
		[JsonName("a")]
		public WorldTreeSuccessType SuccessType;
		[JsonName("b")]
		public int Energy;
    }
}

/*
 * Response carrying the world tree state as a WorldTreeInfo under key a.
 */
using JsonFx.Json;

namespace DivinaMProtocol.WorldTree
{
    public class GetWorldTreeInfoRes : GameServerRes
    {
		[JsonName("a")]
		public WorldTreeInfo Info;
    }
}

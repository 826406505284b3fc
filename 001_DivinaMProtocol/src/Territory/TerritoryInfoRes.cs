/*
 * Response carrying the TerritoryInfo harvest times under key a, default null.
 */
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Territory
{
    public class TerritoryInfoRes : GameServerRes
    {
        [JsonName("a"), System.ComponentModel.DefaultValue(null)]
        public TerritoryInfo Info;
    }
}

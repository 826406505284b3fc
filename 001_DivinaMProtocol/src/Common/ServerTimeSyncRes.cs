/*
 * Carries the server time as an int under key a, default 0.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public class ServerTimeSyncRes : GameServerRes
    {
		[System.ComponentModel.DefaultValue(0)]
        [JsonName("a")]
        public int serverTime;
    }
}

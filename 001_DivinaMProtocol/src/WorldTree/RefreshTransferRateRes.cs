/*
 * Response carrying the refreshed transfer rate as an int under key a.
 */
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.WorldTree
{
    public class RefreshTransferRateRes : GameServerRes
    {
        [JsonName("a")]
		public int iTransRate;
    }
}

/*
 * Response returning the produced item's ID under key a, default 0.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Territory
{
    public class CraftRes : GameServerRes
    {
        [JsonName("a")]
        [System.ComponentModel.DefaultValue(0)]
        public int m_iProduceItemID;
    }
}

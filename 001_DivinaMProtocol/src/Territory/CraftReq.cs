/*
 * Request to craft by ID under key a, default 0, with GetDBflag returning 160.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Territory
{
    public class CraftReq : GameServerReq
    {
        [System.ComponentModel.DefaultValue(0)]
        [JsonName("a")]
        public int m_iCraftID;

        public override long GetDBflag()
        {
            return 160L;
        }
    }
}

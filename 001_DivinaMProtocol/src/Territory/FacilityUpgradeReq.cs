/*
 * Request to upgrade one facility, naming its type as a short under key a.
 */
using DivinaMProtocol.Common;
using JsonFx.Json;

namespace DivinaMProtocol.Territory
{
    public class FacilityUpgradeReq : GameServerReq
    {
		[JsonName("a"), System.ComponentModel.DefaultValue(0)]
		public short m_iUpgradeFacilityType;

        public override long GetDBflag()
        {
            return 136L;
        }
    }
}

/*
 * Response carrying facility levels as a NotifyFacilityInfo under key a, default null.
 */
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Territory
{
    public class FacilityInformationRes : GameServerRes
    {
        [JsonName("a"), System.ComponentModel.DefaultValue(null)]
        public NotifyFacilityInfo m_Facility;
    }
}

/*
 * Upgrade response carrying the changed facility levels under key a.
 */
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Territory
{
    public class FacilityUpgradeRes : GameServerRes
    {
        [JsonName("a"), System.ComponentModel.DefaultValue(null)]
        public NotifyFacilityInfo m_Facility;

        /// <summary>
        /// Creates the map on first use, so a fresh response needs no setup before levels are
        /// added.
        /// </summary>
        public void AddFacilityInfo(object type, short level)
        {
            if (m_Facility == null)
                m_Facility = new NotifyFacilityInfo();

            m_Facility.Add(type, level);
        }
    }
}

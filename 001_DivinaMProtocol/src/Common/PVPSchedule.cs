/*
 * ActivityBase data plus a one-byte season ID under key a, which limits IDs to 0 to 255.
 */
using System;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    [Serializable]
    public class PVPSchedule : ActivityBase
    {
        [JsonName("a"), System.ComponentModel.DefaultValue(0)]
        public byte m_iSeasonID;					// 賽季ID
    }
}

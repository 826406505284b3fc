/*
 * Stores facility levels by type.
 */
using System;

namespace DivinaMProtocol.Common
{
    [Serializable]
    public class NotifyFacilityInfo : NotifyInfo<short>
    {
        /// <summary>
        /// Looks up type as a decimal string such as "3"; a missing map or key yields level 1.
        /// </summary>
        public short GetFacilityLevel(int type)
        {
            if (dicNotifyInfo != null && dicNotifyInfo.ContainsKey(type.ToString()))
            {
                return dicNotifyInfo[type.ToString()];
            }
            return 1;
        }
    }
}

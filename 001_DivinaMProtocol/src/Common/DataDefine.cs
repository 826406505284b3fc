/*
 * Plain data for PVP rank rewards: each PVPRankRewardData covers one rank band and lists its
 * reward entries, each with a type, an ID and a count.
 */
using System.Collections.Generic;

namespace DivinaMProtocol.Common
{
    public class PVPRankRewardData
    {
        [System.ComponentModel.DefaultValue(0)]
        public int m_MailContextID { get; set; }
        [System.ComponentModel.DefaultValue(0)]
        public short m_RankMax { get; set; }
        [System.ComponentModel.DefaultValue(0)]
        public short m_RankMin { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add entries without a null check.
        /// </summary>
        public List<PVPRankRewardDetail> listReward = new List<PVPRankRewardDetail>();
    }

    public class PVPRankRewardDetail
    {
        [System.ComponentModel.DefaultValue(0)]
        public short m_RewardType { get; set; }
        [System.ComponentModel.DefaultValue(0)]
        public int m_RewardID { get; set; }
        [System.ComponentModel.DefaultValue(0)]
        public short m_RewardNum { get; set; }
    }
}

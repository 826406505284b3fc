/*
 * Player-side state of one exchange group: group ID, times already exchanged and end time, under
 * JSON keys a, b and c.
 */
using System;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    [Serializable]
    public class TransactionInfo
    {
        [JsonName("a"), System.ComponentModel.DefaultValue(0)]
        public int m_iTransactionGroupID;

        [JsonName("b"), System.ComponentModel.DefaultValue(0)]
        public int m_iExchangedTimes;

        [JsonName("c"), System.ComponentModel.DefaultValue(0)]
        public int m_iEndTime;
    }
}

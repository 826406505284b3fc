/*
 * Cache records for exchange offers. A TransactionCacheData holds one offer's ID, group, open
 * type, stage, produced item, the exchange conditions in m_ListTransactions, and its exchange
 * limit and time window. TransactionExchangableTimesCacheData keeps a limit together with a group
 * start ID.
 */
using System.Collections.Generic;

namespace DivinaMProtocol.Common
{
    public class TransactionCacheData
    {
        /// <summary>
        /// These are the values meant for m_OpenType, which is stored as a short, so compare them
        /// after a cast.
        /// </summary>
        public enum OpenType
	    {
            SCHEDULE_ACTIVITY_GROUP_TYPE = 1,
            WEB_TOOL_SET_TYPE = 2,
	    }

        [System.ComponentModel.DefaultValue(0)]
        public int m_ID;

        [System.ComponentModel.DefaultValue(0)]
        public int m_GroupID;

        [System.ComponentModel.DefaultValue(0)]
        public short m_OpenType;

        [System.ComponentModel.DefaultValue(0)]
        public int m_Stage;

        /// <summary>
        /// The product and the condition list both start non-null, so readers need no null check.
        /// </summary>
        public TransactionCondition m_ProductItem = new TransactionCondition();

        public List<TransactionCondition> m_ListTransactions = new List<TransactionCondition>();

        [System.ComponentModel.DefaultValue(0)]
        public short ExchangableMaxTimes;

        [System.ComponentModel.DefaultValue(0)]
        public int ExchangableStartTime;

        [System.ComponentModel.DefaultValue(0)]
        public int ExchangableEndTime;
    }

    public class TransactionCondition
    {
        [System.ComponentModel.DefaultValue(0)]
        public short m_ExchangeType { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int m_ExchangeItem { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int m_ExchangeNumber { get; set; }
    }

    public class TransactionExchangableTimesCacheData
    {
        [System.ComponentModel.DefaultValue(0)]
        public int m_MaxExchangableTimes;

        [System.ComponentModel.DefaultValue(0)]
        public int m_GroupStartID;
    }
}

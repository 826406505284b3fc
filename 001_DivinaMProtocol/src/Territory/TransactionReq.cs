/*
 * Exchange request: the transaction ID under key a and card IDs under key b.
 */
using System.Collections.Generic;
using JsonFx.Json;

namespace DivinaMProtocol.Territory
{
    public class TransactionReq : GameServerReq
    {
        [System.ComponentModel.DefaultValue(0)]
        [JsonName("a")]
        public int m_iTransactionID;

        /// <summary>
        /// The card list starts empty, not null.
        /// </summary>
        [JsonName("b")]
        public List<long> m_listCards = new List<long>();

        public override long GetDBflag()
        {
            return 75866304413950L;
        }
    }
}

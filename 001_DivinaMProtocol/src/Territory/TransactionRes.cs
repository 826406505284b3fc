/*
 * Exchange result: the transaction ID and a TransactionInfo that starts non-null, under keys a and
 * b.
 */
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Territory
{
    public class TransactionRes : GameServerRes
    {
        [JsonName("a")]
        [System.ComponentModel.DefaultValue(0)]
        public int m_iTransactionID;

        [JsonName("b")]
        public TransactionInfo m_transactionInfo = new TransactionInfo();
    }
}

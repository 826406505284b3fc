/*
 * Response listing TransactionInfo entries under key a; the list starts empty, not null.
 */
using System.Collections.Generic;
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Territory
{
    public class GetTransactableListRes : GameServerRes
    {
        [JsonName("a"), System.ComponentModel.DefaultValue(null)]
        public List<TransactionInfo> listTransactable = new List<TransactionInfo>();
    }
}

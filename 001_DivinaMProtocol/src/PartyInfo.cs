/*
 * Serializable party description: a byte group number and a list of member IDs as Int64.
 */
using System;
using System.Collections.Generic;

namespace DivinaMProtocol
{
    namespace Common
    {
        /// <summary>
        /// 一個|PARTY|所能包含的資訊
        /// 比如說玩家生涯編隊或副本編隊
        /// </summary>
        [Serializable]
        public class PartyInfo
        {
            /// <summary>
            /// Static fields are not serialized, so this limit travels with the code and is not
            /// part of each PartyInfo.
            /// </summary>
            public static readonly int MAX_PARTY_MEMBER = 4;               // 一個編隊持有的最大成員數量

            [JsonFx.Json.JsonNameAttribute("a")]
            [System.ComponentModel.DefaultValue(0)]
			public byte PartyGroup;

            /// <summary>支援友方的名單</summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			[System.ComponentModel.DefaultValue(null)]
			public List<System.Int64> Members;			// 編隊內的成員名單
        }
    }
}

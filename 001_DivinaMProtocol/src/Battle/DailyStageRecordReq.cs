/*
 * Defines an empty request and a response whose single dictionary, under JSON key "a", maps string
 * keys to Int16 values and starts empty.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Battle
{
    //安排因素，DailyStageRecordRes沒能繼承Ack的class
    public class DailyStageRecordReq : GameServerReq
    {		
    }

    public class DailyStageRecordRes : GameServerRes
    {
        [JsonName("a")]
        public Dictionary<String, Int16> dicStageRecord = new Dictionary<String, Int16>();
    }
}

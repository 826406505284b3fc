/*
 * Defines an empty request and a response that returns two ActivityData lists under JSON keys "a"
 * and "b". Both lists start empty rather than null.
 */
using System.Collections.Generic;
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Battle
{
    public class ActivityListReq : GameServerReq
    {		
    }

    public class ActivityListRes : GameServerRes
    {
        [JsonName("a")]
        public List<ActivityData> listActiveActivity = new List<ActivityData>();
        [JsonName("b")]
        public List<ActivityData> listRecentActivity = new List<ActivityData>();
    }
}

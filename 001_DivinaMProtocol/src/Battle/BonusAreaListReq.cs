/*
 * Defines an empty request and a response that returns two BonusAreaData lists under JSON keys "a"
 * and "b". Both lists start empty rather than null.
 */
using System.Collections.Generic;
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Battle
{
    public class BonusAreaListReq : GameServerReq
    {
    }

    public class BonusAreaListRes : GameServerRes
    {
        [JsonName("a")]
        public List<BonusAreaData> listActiveBonusArea = new List<BonusAreaData>();
        [JsonName("b")]
        public List<BonusAreaData> listRecentBonusArea = new List<BonusAreaData>();
    }
}

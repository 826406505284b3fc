/*
 * Response carrying the talent IDs as an int list under key a.
 */
using System.Collections.Generic;
using JsonFx.Json;

namespace DivinaMProtocol.Talent
{
    public  class GetTalentListRes : GameServerRes
    {
		[JsonName("a")]
        public List<int> talentList;
    }
}

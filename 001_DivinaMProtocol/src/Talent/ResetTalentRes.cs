/*
 * Response to a talent reset that adds no fields to GameServerRes.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Talent
{
    public  class ResetTalentRes : GameServerRes
    {
    }
}

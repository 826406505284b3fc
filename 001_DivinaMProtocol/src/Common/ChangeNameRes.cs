/*
 * Response to a name change that adds no fields to GameServerRes.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public  class ChangeNameRes : GameServerRes
    {
    }
}

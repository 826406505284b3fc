/*
 * Response to a cheat-code request that adds no fields to GameServerRes.
 */
using DivinaMProtocol.Common;

using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public class CheatCodeRes : GameServerRes
    {
    }
}

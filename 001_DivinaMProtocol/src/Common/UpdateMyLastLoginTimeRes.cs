/*
 * Response to the login-time update that adds no fields to GameServerRes.
 */
using DivinaMProtocol.Common;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public class UpdateMyLastLoginTimeRes : GameServerRes
    {
    }
}

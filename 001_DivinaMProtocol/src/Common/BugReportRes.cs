/*
 * Response to a bug report that adds no fields to GameServerRes.
 */
using DivinaMProtocol.Common;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public class BugReportRes : GameServerRes
    {
    }
}

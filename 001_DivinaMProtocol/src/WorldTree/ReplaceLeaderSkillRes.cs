/*
 * Response to a leader-skill replacement that adds no fields to GameServerRes.
 */
using JsonFx.Json;

namespace DivinaMProtocol.WorldTree
{
    public class ReplaceLeaderSkillRes : GameServerRes
    {
    }
}

/*
 * Request to abort a skill harvest that adds nothing to GameServerReq.
 */
namespace DivinaMProtocol.WorldTree
{
    public class AbortHarvestSkillReq : GameServerReq
    {
    }
}

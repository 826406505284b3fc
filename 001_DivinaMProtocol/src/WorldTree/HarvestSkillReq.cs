/*
 * Skill harvest request that adds nothing to GameServerReq.
 */
namespace DivinaMProtocol.WorldTree
{
    public class HarvestSkillReq : GameServerReq
    {
    }
}

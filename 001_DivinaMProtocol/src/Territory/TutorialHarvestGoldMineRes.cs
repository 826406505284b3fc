/*
 * Tutorial gold mine harvest response that adds no fields to GameServerRes.
 */
namespace DivinaMProtocol.Territory
{
    public class TutorialHarvestGoldMineRes : GameServerRes
    {
    }
}

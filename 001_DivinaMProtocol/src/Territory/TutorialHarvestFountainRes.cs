/*
 * Tutorial fountain harvest response that adds no fields to GameServerRes.
 */
namespace DivinaMProtocol.Territory
{
    public class TutorialHarvestFountainRes : GameServerRes
    {
    }
}

/*
 * Tutorial gold mine harvest request that shares HarvestGoldMineReq's GetDBflag value.
 */
namespace DivinaMProtocol.Territory
{
    public class TutorialHarvestGoldMineReq : GameServerReq
    {		
        public override long GetDBflag()
        {
            return 128L;
        }
    }
}

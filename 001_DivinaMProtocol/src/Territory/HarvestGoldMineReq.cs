/*
 * Gold mine harvest request; TutorialHarvestGoldMineReq returns the same GetDBflag value.
 */
namespace DivinaMProtocol.Territory
{
    public class HarvestGoldMineReq : GameServerReq
    {		
        public override long GetDBflag()
        {
            return 128L;
        }
    }
}

/*
 * Tutorial fountain harvest request that shares HarvestFountainReq's GetDBflag value.
 */
namespace DivinaMProtocol.Territory
{
    public class TutorialHarvestFountainReq : GameServerReq
    {		
        public override long GetDBflag()
        {
            return 16384L;
        }
    }
}

/*
 * Fountain harvest request; TutorialHarvestFountainReq returns the same GetDBflag value.
 */
namespace DivinaMProtocol.Territory
{
    public class HarvestFountainReq : GameServerReq
    {		
        public override long GetDBflag()
        {
            return 16384L;
        }
    }
}

/*
 * Talent list request; its GetDBflag value 8 matches ActiveTalentReq's.
 */
namespace DivinaMProtocol.Talent
{
    public  class GetTalentListReq : GameServerReq
    {
        public override long GetDBflag()
        {
            return 8L;
        }
    }
}

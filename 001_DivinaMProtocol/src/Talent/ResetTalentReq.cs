/*
 * Talent reset request with no fields, only a constant GetDBflag.
 */
namespace DivinaMProtocol.Talent
{
    public  class ResetTalentReq : GameServerReq
    {
        public override long GetDBflag()
        {
            return 5497558138944L;
        }
    }
}

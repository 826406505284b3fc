/*
 * Facility information request that adds nothing to GameServerReq and does not override GetDBflag.
 */
namespace DivinaMProtocol.Territory
{
    public class FacilityInformationReq : GameServerReq
    {
    }
}

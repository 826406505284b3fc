/*
 * Request to redeem one serial number sent under key a; GetDBflag returns the constant 222.
 */
using DivinaMProtocol.Common;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public class SerialNumberExchangeReq : GameServerReq
    {
		[JsonName("a"), System.ComponentModel.DefaultValue("")]
		public string serialNumber;
		
        public override long GetDBflag()
        {
			return 222L;
        }
    }
}

/*
 * Request to change the player name, sent under key a, with GetDBflag returning long.MaxValue.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public  class ChangeNameReq : GameServerReq
    {		
		[System.ComponentModel.DefaultValue("")]
		[JsonName("a")]
		public string Name;
		
        public override long GetDBflag()
        {
            return long.MaxValue;
        }
    }
}

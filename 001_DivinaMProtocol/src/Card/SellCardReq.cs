/*
 * The request sends one Int64 target card id and overrides GetDBflag with a fixed value. The
 * response adds no fields.
 */
using System;
using JsonFx.Json;
using System.ComponentModel;
using DivinaMProtocol.Common;
namespace DivinaMProtocol.Card
{
	public class SellCardReq : GameServerReq
	{
		[JsonName("a")]
		[DefaultValue(0L)]
		public Int64        Target;
		
		public override long GetDBflag()
        {
			System.Int64 flg = 70368777732224L;
            return flg;
        }
	}
	
	public class SellCardRes : GameServerRes
	{
	}
}

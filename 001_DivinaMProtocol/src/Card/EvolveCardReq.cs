/*
 * The request sends a target card id and a list of Int64 material ids, which is null by default,
 * and overrides GetDBflag with a fixed value. The response adds no fields.
 */
using System;
using JsonFx.Json;
using System.ComponentModel;
using System.Collections.Generic;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Card
{
	public class EvolveCardReq : GameServerReq
	{
		[JsonName("a")]
		[DefaultValue(0L)]
		public Int64        Target;
		[JsonName("b")]
		[DefaultValue(null)]
		public List<Int64>  MaterialList;
		
		public override long GetDBflag()
        {
			System.Int64 flg = 33554560L;
            return flg;
        }
	}
	
	public class EvolveCardRes : GameServerRes
	{
	}
}

/*
 * The request sends a target card id and a list of Int64 material ids, which is null by default,
 * and overrides GetDBflag with a fixed value. The response returns a single float under key "a".
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using System.Collections.Generic;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Card
{
	public class UpgradeCardReq : GameServerReq
	{
		[JsonName("a")]
		[DefaultValue(0L)]
		public Int64        Target;
		[JsonName("b")]
		[DefaultValue(null)]
		public List<Int64>  MaterialList;

		public override long GetDBflag()
        {
			System.Int64 flg = 33554600L;
            return flg;
        }
	}
	
	public class UpgradeCardRes : GameServerRes
	{
		[JsonName("a")]
		[DefaultValue(0)]
		public float multiply;
	}
}

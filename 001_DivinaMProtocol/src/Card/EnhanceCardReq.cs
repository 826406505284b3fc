/*
 * The request names a target card by Int64 id, lists its materials as TradeItemInfo entries (null
 * by default) and sends a byte enhance type. It also overrides GetDBflag with a fixed value. The
 * response adds no fields.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using System.Collections.Generic;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Card
{
	public class EnhanceCardReq : GameServerReq
	{
		[JsonName("a")]
		[DefaultValue(0L)]
		public Int64        			Target;
        [JsonName("b")]
        [DefaultValue(null)]
        public List<TradeItemInfo>  	MaterialList;
		[JsonName("c")]
		[DefaultValue(0)]
		public byte						EnhanceType;

		public override long GetDBflag()
        {
			System.Int64 flg = 128L;
            return flg;
        }
	}

	public class EnhanceCardRes : GameServerRes
	{
		
	}
}

/*
 * The request carries a list of Int64 card ids, which starts empty, and overrides GetDBflag with a
 * fixed value. The response adds no fields.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Card
{
	public class SellCardListReq : GameServerReq
	{
		[JsonName("a")]
		public List<Int64> listCardSellList = new List<Int64>();
		
		public override long GetDBflag()
        {
			System.Int64 flg = 70368744177792L;
            return flg;
        }
	}
	
	public class SellCardListRes : GameServerRes
	{

	}
}

/*
 * Defines an empty request whose response returns a list of DiamondGoodsData under key "a", which
 * is null by default.
 */
using System.ComponentModel;
using JsonFx.Json;
using System.Collections.Generic;

using DivinaMProtocol.Common;

namespace DivinaMProtocol.Consume
{
	public class GetDiamondGoodsReq : GameServerReq
	{
		
	}
	
	public class GetDiamondGoodsRes : GameServerRes
	{
		[JsonName("a")]
		[DefaultValue(null)]
		public List<DiamondGoodsData> goodsList;
	}
}

/*
 * Defines an empty request whose response returns a single CardBag under key "a", which is null by
 * default.
 */
using System.ComponentModel;
using JsonFx.Json;

using DivinaMProtocol.Common;

namespace DivinaMProtocol.Card
{
	public class CardListReq : GameServerReq
	{		
	}
	
	public class CardListRes : GameServerRes
	{
		[JsonName("a")]
		[DefaultValue(null)]
		public CardBag CardBag;
	}	
}

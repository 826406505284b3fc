/*
 * The request sends a consumption type as a byte and overrides GetDBflag with a fixed value. The
 * response returns a byte type.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Consume
{
	public class ConsumeReq : GameServerReq
	{
		/// <summary>
		/// Values start at 1 and count up, so BUY_GACHA is 9. The type field below is a byte rather
		/// than this enum, so values must be cast between the two.
		/// </summary>
		public enum ConsumptionType : Int16
		{
			EXPAND_CARD_SPACE = 1,
			EXPAND_ITEM_SPACE,
			REFILL_ACTION_POINT,
			REFILL_CHALLENGE_POINT,
			REBORN,
			EXPAND_FRIEND_SPACE,
			REFILL_TREASURE_POINT,
			REFILL_COORDINATION_SPIRIT,
			BUY_GACHA,
		};
		
		[JsonName("a")]
		[DefaultValue(0)]
		public byte type;
		
		public override long GetDBflag()
        {
			System.Int64 flg = 5575689691246L;
            return flg;
        }
	}
	
	public class ConsumeRes : GameServerRes
	{
		[JsonName("a")]
		[DefaultValue(0)]
		public byte type;
	}
}

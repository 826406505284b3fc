/*
 * Request that enters the game by asking for the full player record, and its response carrying
 * PlayerInfo and PVP info.
 */
namespace DivinaMProtocol
{
	namespace Player
	{
		/// <summary>
		/// 進入遊戲時，傳給伺服器：需要玩家個資
		/// </summary>
		public class EnterGameServerReq : GameServerReq
		{
			/// <summary>
			/// long.MaxValue sets every bit except the sign bit.
			/// </summary>
			public override long GetDBflag()
			{
				// 需要玩家所有資料
				const long dbFlag = long.MaxValue;

				return dbFlag;
			}
		}

		/// <summary>
		/// 進入遊戲之後，回傳個資結果
		/// </summary>
		public class EnterGameServerRes : GameServerRes
		{
			/// <summary>玩家詳細個資</summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			public Common.PlayerInfo Info = new Common.PlayerInfo();

			[JsonFx.Json.JsonNameAttribute("b")]
			public Common.PlayerPVPInfo mPVPInfo = new Common.PlayerPVPInfo();
		}
	}
}

/*
 * Request and response bodies for creating a player: the request carries a name, a byte actor
 * index, a Unity ID and an activation code under short JSON keys, and the response returns a fresh
 * PlayerInfo and PlayerPVPInfo.
 */
using System.ComponentModel;

namespace DivinaMProtocol
{
    namespace Player
    {
        /// <summary>
        /// 創造新的玩家角色，需傳入「玩家名稱」及「初始角色」
        /// </summary>
        public class CreatePlayerReq : GameServerReq
        {
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue("")]
            public string Name;
			
			/// <summary>
			/// Byte, so the index must lie between 0 and 255.
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(0)]
            public byte ActorIndex;

			[JsonFx.Json.JsonNameAttribute("c")]
			[DefaultValue("")]
            public string UnityID;

			/// <summary>
			/// 推廣碼
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("d")]
			[DefaultValue("")]
			public string ActivationCode;
        }

		/// <summary>
		/// 通知客戶端·角色建立成功
		/// </summary>
		public class CreatePlayerRes : GameServerRes
		{
			/// <summary>玩家詳細個資</summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			public Common.PlayerInfo Info = new Common.PlayerInfo();

			[JsonFx.Json.JsonNameAttribute("b")]
			public Common.PlayerPVPInfo mPVPInfo = new Common.PlayerPVPInfo();
		}
    }
}

/// <summary>
/// 客戶端向伺服器註冊deviceToken的request物件
/// </summary>
namespace DivinaMProtocol
{
    namespace Push
    {
        /// <summary>
        /// PlayerInfo.PushToken is excluded from JSON, so the token cannot travel inside PlayerInfo
        /// and comes through this request instead.
        /// </summary>
        public class RegisterDeviceTokenReq : GameServerReq
		{
			/// <summary>
			/// 玩家的deviceToken
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			public string deviceToken;

			/// <summary>
			/// 玩家的platform "IOS" / "Android"
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			public DivinaMProtocol.Common.DevicePlatform platform;
        }

		/// <summary>
		/// 伺服器回覆的response物件
		/// </summary>
		public class RegisterDeviceTokenRes : GameServerRes
		{

		}
    }
}

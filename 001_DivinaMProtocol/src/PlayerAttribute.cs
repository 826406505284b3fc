/*
 * Player record shared by client and server: PlayerInfo holds the serialized stats under short
 * JSON keys, with four fields excluded from JSON. ServerPlayer extends it with a read-only PUID, a
 * whitelist of properties callers may change and a dictionary of changed values; a name must be
 * registered with AddModifiableColumn before SetValue accepts it, and SaveData then exposes the
 * latest value per changed property. AddPlayerNotify gathers extra notifications as strings in a
 * NotifyPlayInfo, whose NotifyType enum lists the notification kinds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace DivinaMProtocol
{
	namespace Common
	{
		/// <summary>
		/// 玩家詳細資訊
		/// </summary>
		[Serializable]
		public class PlayerInfo : ICloneable
		{

			/// <summary>
			/// JSON keys are short letters; "d", "r" and "w" are not used by any property in this
			/// class, so a new property must not reuse a key that is already taken.
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			[DefaultValue("")]
			public String Name { get; set; }

			/// <summary>
			/// Int16, so the stored value ranges from -32768 to 32767.
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			[DefaultValue(0)]
			public Int16 ActionPoint { get; set; }

			[JsonFx.Json.JsonNameAttribute("c")]
			[DefaultValue(0)]
			public Int32 ActionUpdateTime { get; set; }

			[JsonFx.Json.JsonNameAttribute("e")]
			[DefaultValue(0)]
			public Int32 Exp { get; set; }

			[JsonFx.Json.JsonNameAttribute("f")]
			[DefaultValue(0)]
			public Int16 FriendPoint { get; set; }

			[JsonFx.Json.JsonNameAttribute("g")]
			[DefaultValue(0)]
			public Int32 Consumption { get; set; }
			
			[JsonFx.Json.JsonNameAttribute("h")]
			[DefaultValue(0)]
			public Int32 DiamondIOS { get; set; }

			[JsonFx.Json.JsonNameAttribute("i")]
			[DefaultValue(0)]
			public Int32 Gold { get; set; }

			[JsonFx.Json.JsonNameAttribute("j")]
			[DefaultValue(0)]
			public Int32 Progress { get; set; }

			[JsonFx.Json.JsonNameAttribute("k")]
			[DefaultValue(0)]
			public Int32 ProgressElite { get; set; }

			[JsonFx.Json.JsonNameAttribute("l")]
			[DefaultValue(0)]
			public Int16 ContinuousLogin { get; set; }

			[JsonFx.Json.JsonNameAttribute("m")]
			[DefaultValue(0)]
			public Int32 LastLoginTime { get; set; }
			
			/// <summary>
			/// 推廣碼
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("n")]
			[DefaultValue(0)]
			public Int32 InviteCode { get; set; }

			/// <summary>
			/// 額外好友欄位
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("o")]
			[DefaultValue(0)]
			public Int16 ExtraFriendSpace { get; set; }

			/// <summary>
			/// 額外道具欄位
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("p")]
			[DefaultValue(0)]
			public Int16 ExtraItemSpace { get; set; }

			/// <summary>
			/// 額外英雄欄位
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("q")]
			[DefaultValue(0)]
			public Int16 ExtraCardSpace { get; set; }



			/// <summary>
			/// 累積登入天數
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("s")]
			[DefaultValue(0)]
			public Int16 AccumulateLogin { get; set; }

			/// <summary>
			/// 「我」的推廣者ID
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("t")]
			[DefaultValue(0)]
			public Int64 InviterID { get; set; }

			/// <summary>
			/// 「我」推廣的人數
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("u")]
			[DefaultValue(0)]
			public Int16 InvitedNumber { get; set; }

			/// <summary>
			/// 「我」獲得最高推廣計數
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("v")]
			[DefaultValue(0)]
			public Int16 HighestInviter { get; set; }

			
			/// <summary>
			/// 生存戰分數
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("x")]
			[DefaultValue(0)]
			public Int32 SurvivalPoint { get; set; }

			/// <summary>
			/// 生存戰累積勝場
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("y")]
			[DefaultValue(0)]
			public Int32 SurvivalWins { get; set; }

			[JsonFx.Json.JsonNameAttribute("z")]
			[DefaultValue("")]
			public String StageTreasure { get; set; }

			/// <summary>
			/// The NotifyType enum names the matching kind AgentIdentify, not AgentUID.
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("aa")]
			[DefaultValue(0L)]
			public long AgentUID { get; set; }

			/// <summary>
			/// 聯動隊伍總分
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("ab")]
			[DefaultValue(0)]
			public Int32 CoordinationPoint { get; set; }

			/// <summary>
			/// 聯動關卷進度
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("ac")]
			[DefaultValue(0)]
			public Int16 CoordinationLevel { get; set; }

			/// <summary>
			/// 聯動士氣
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("ad")]
			[DefaultValue(0)]
			public SByte CoordinationSpirit { get; set; }

			/// <summary>
			/// 聯動士氣的最後自動更新時間
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("ae")]
			[DefaultValue(0)]
			public Int32 CoordinationUpdateTime { get; set; }

            /// <summary>
            /// 聯動已通關次數
            /// </summary>
			[JsonFx.Json.JsonNameAttribute("af")]
			[DefaultValue(0)]
			public Int16 CoordinationKilled { get; set; }

			/// <summary>
			/// 狂熱模式的狂熱指數
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("ag")]
			[DefaultValue(0)]
			public Int32 FeverPoint { get; set; }

			/// <summary>
			/// 玩家本年度出席次數 - 特融輪戰
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("ah")]
			[DefaultValue((Byte)1)]
			public Byte AttendanceCount { get; set; }
			
			/// <summary>
			/// Unlike AttendanceCount and VIPAttendanceCount, whose declared default is 1, this
			/// Byte declares 0; its range is 0 to 255.
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("ai")]
			[DefaultValue(0)]
			public Byte DeadCount { get; set; }

			[JsonFx.Json.JsonNameAttribute("aj")]
			[DefaultValue(0)]
			public Int32 TreasurePoint { get; set; }

			/// <summary>
			/// Its notification kind in NotifyType is named TreasurePointUpdateTime.
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("ak")]
			[DefaultValue(0)]
			public Int32 TreasureUpdateTime { get; set; }

			[JsonFx.Json.JsonNameAttribute("al")]
			[DefaultValue("")]
			public String TreasureItem { get; set; }

			[JsonFx.Json.JsonNameAttribute("am")]
			[DefaultValue((Byte)1)]
			public Byte VIPAttendanceCount { get; set; }

			[JsonFx.Json.JsonNameAttribute("an")]
			[DefaultValue(0)]
			public Int32 FreeDiamond { get; set; }

			[JsonFx.Json.JsonNameAttribute("ao")]
			[DefaultValue(0)]
			public Int32 MonthConsumption { get; set; }

			[JsonFx.Json.JsonNameAttribute("ap")]
			[DefaultValue(0)]
			public Int32 DiamondAndroid { get; set; }


			/// <summary>
			/// JsonIgnore keeps this and the next three properties out of serialized JSON in both
			/// directions, so their values stay on the in-memory object.
			/// </summary>
			[JsonFx.Json.JsonIgnore]//客戶端勿傳送
			[DefaultValue("")]
			public String PushToken { get; set; }

			[JsonFx.Json.JsonIgnore]//客戶端勿傳送
			[DefaultValue("")]
			public String LoginToken { get; set; }

			[JsonFx.Json.JsonIgnore]//客戶端勿傳送
			[DefaultValue("")]
			public String IP { get; set; }

			[JsonFx.Json.JsonIgnore]//客戶端勿傳送
			[DefaultValue("")]
			public String UnityID { get; set; }


			/// <summary>
			/// MemberwiseClone makes a shallow copy: value-type properties are copied and strings
			/// are shared but immutable. Called on a ServerPlayer it returns a ServerPlayer whose
			/// whitelist, dirty dictionary and PlayerNotifyInfo are the same objects as the
			/// source's.
			/// </summary>
			public System.Object Clone()
			{
				return MemberwiseClone();
			}
		}

		/// <summary>
		/// 伺服器端會用到，每一個乘載PlayerInfo
		/// 表示某個PUID的基本資訊
		/// </summary>
		public class ServerPlayer:PlayerInfo
		{
			/// <summary>
			/// 玩家的PUID
			/// 5/19：必須是唯獨
			/// </summary>
			[DefaultValue(0L)]
			private long playerUniqueIdentify;

			/// <summary>
			/// 紀錄可被客戶端修改欄位的名稱
			/// </summary>
			[DefaultValue(null)]
			private List<String> listModifiableColumn;

			/// <summary>
			/// 紀錄是否變化的欄位(及最後變化值)
			/// </summary>
			[DefaultValue(null)]
			private Dictionary<string, object> dicDirtyProperty;

			/// <summary>
			/// 玩家通知資訊，需存到持久性資料庫時
			/// </summary>
			[DefaultValue(null)]
			public DivinaMProtocol.Common.NotifyPlayInfo PlayerNotifyInfo;

			/// <summary>
			/// 以自己的PUID初始化，自己原本的資料不會被初始化
			/// </summary>
			public ServerPlayer(long identify)
			{
				// Only the PUID is set; DefaultValue attributes assign nothing, so inherited
				// properties start at 0 or null (Name is null, AttendanceCount is 0), and the
				// whitelist, dirty dictionary and notify info stay null until first used.
				playerUniqueIdentify = identify;
			}

			/// <summary>
			/// 玩家的PUID
			/// </summary>
			public Int64 PUID
			{
				// No setter and a private backing field, so the PUID can only be given through the
				// constructor.
				get
				{
					return playerUniqueIdentify;
				}
			}

			/// <summary>
			/// 設定可被客戶端修改欄位的名稱
			/// </summary>
			public void AddModifiableColumn(String propertyName)
			{
				// The list is created on first call; Contains keeps names unique, so registering
				// "Gold" twice leaves one entry. Names compare case-sensitively, matching the
				// exact-name lookup in SetValue.
				if (listModifiableColumn == null)
					listModifiableColumn = new List<String>();
				if (listModifiableColumn.Contains(propertyName) == false)
					listModifiableColumn.Add(propertyName);

			}

			/// <summary>
			/// 回傳被改變的欄位(及最後變化值)
			/// </summary>
			public Dictionary<string, object> SaveData
			{
				// Returns the live dictionary, not a copy, and null until SetValue has succeeded
				// once. Example: SetValue("Gold", 10) then SetValue("Gold", 20) leaves one entry,
				// Gold = 20.
				get
				{
					return dicDirtyProperty;
				}
			}

			/// <summary>
			/// 修改欄位設定
			/// </summary>
			public void SetValue(String propertyName, Object value)
			{
				// 不允許修改該欄位
				if (listModifiableColumn == null
					|| listModifiableColumn.Contains(propertyName) == false)
				{
					// Thrown for any name not registered through AddModifiableColumn, including
					// every name while the whitelist is still null.
					throw new InvalidOperationException("嘗試修改未定義的欄位");
				}

				// GetType returns the runtime type, so the lookup finds public properties declared
				// on ServerPlayer or inherited from PlayerInfo; fields such as PlayerNotifyInfo
				// are not properties and are not found.
				PropertyInfo propertyInfo = this.GetType().GetProperty(propertyName);
					
				// 該屬性的Property不存在
				if (propertyInfo == null)
				{
					// A name can pass the whitelist yet fail here; a name that is found but has no
					// setter, such as PUID, or a value of the wrong type makes the reflection call
					// below throw before anything is recorded as changed.
					throw new InvalidOperationException("該屬性的Property不存在");
				}
					
				// 設定欲修改的屬性
				propertyInfo.SetValue(this, value, null);

				// 初始化欄位
				if (dicDirtyProperty == null)
					dicDirtyProperty = new Dictionary<string, object>();

				// 欄位存在則更新
				if (dicDirtyProperty.ContainsKey(propertyName) == true)
					dicDirtyProperty[propertyName] = value;
				// 否則則新增
				else
					dicDirtyProperty.Add(propertyName, value);
			}
			
			/// <summary>
			/// 新增玩家通知，需存到持久性資料庫時
			/// </summary>
			public void AddPlayerNotify(Object type, Object value)
			{
				// 初始化欄位
				if (PlayerNotifyInfo == null)
					PlayerNotifyInfo = new DivinaMProtocol.Common.NotifyPlayInfo();

				// A null value throws at ToString before anything is added; otherwise the value is
				// stored as its string form, so 500 becomes "500".
				PlayerNotifyInfo.Add(type, value.ToString());
			}
		}

		/// <summary>
		/// 管理Player自訂的資訊
		/// 比如OffLine活動是否正常關閉，進行資料讀取修正動作
		/// </summary>
		[Serializable]
		public class NotifyPlayInfo : NotifyInfo<String>
		{
			/// <summary>
			/// Members take implicit Int16 values from 0 in declaration order: Name 0, ActionPoint
			/// 1, EXP 3, Gold 7, OmniChip 37; inserting or reordering members renumbers every later
			/// one. Several names differ from PlayerInfo properties (EXP, AgentIdentify,
			/// TreasurePointUpdateTime), and DailyGiveAP, DailyReceiveAP and OmniChip have no
			/// PlayerInfo property.
			/// </summary>
			public enum NotifyType : Int16
			{
				Name,							//角色名子稱號

				//[iPhone專用]除了金幣，之後都補免費
				ActionPoint,					//行動力
				ActionUpdateTime,				//行動力最後更新時間

				EXP,							// 經驗
				FriendPoint,					// 代幣
				DiamondIOS,						//鑽石【iPhone專用】
				DiamondAndroid,					//鑽石【Android專用】
				Gold,							// 金幣

				Progress,						// 樓層進度
				ProgressElite,					// 菁英樓層進度
				ContinuousLogin,
				
				//[iPhone專用]除了金幣，之後都補免費
				ExtraFriendSpace,				//額外好友欄位
				ExtraItemSpace,					//額外道具欄位
				ExtraCardSpace,					//額外英雄欄位

				AccumulateLogin,				//累積連續登入天數
				InviterID,						//「我」的推廣者ID
				InvitedNumber,					//「我」推廣的人數
				HighestInviter,					//「我」獲得最高推廣計數

				SurvivalPoint,					// 生存戰分數
				SurvivalWins,					// 生存戰累積勝場

				AgentIdentify,					//好友的PUID

				CoordinationPoint,				// 聯動隊伍總分
				CoordinationLevel,				// 聯動關卡進度
				CoordinationSpirit,				// 聯動士氣
				CoordinationUpdateTime,			// 聯動士氣的最後自動更新時間
				CoordinationKilled,				// 聯動已通關次數

				FeverPoint,						// 狂熱模式的狂熱指數

				AttendanceCount,				// 出席次數 - 特融輪戰
				Consumption,					// 充值金額
				DeadCount,						// 死亡次數 - 特融輪戰
				TreasurePoint,					// 怪物輪戰 - 目前是累積傷害值
				TreasurePointUpdateTime,		// 怪物輪戰更新時間(yyyyMMddHH)
				VIPAttendanceCount,				// vip出席次數 - 特融輪戰

				FreeDiamond,					//	特定活動發送免費鑽石
				MonthConsumption,				// 月累積金額
				DailyGiveAP,					// 每日贈送體力上限
				DailyReceiveAP,					// 每日領取體力上限
				OmniChip,						// 全人類碎片- 特融輪戰
			}
		}
	}
}

/*
 * Gathers static readonly settings shared by the protocol: identifier shifting values, invite code
 * bounds, token and request timing, app and protocol version values per platform, build numbers
 * and a capacity limit. Because these are readonly fields rather than const, they are read at run
 * time instead of being copied into callers at compile time.
 */
using System;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
	public static class CommonData
	{
		/// <summary>
		/// Declared Int64 because 10,000,000,000 exceeds int.MaxValue, which is 2,147,483,647.
		/// </summary>
		public static readonly Int64 identifyShifter   = 10_000_000_000L;
		
		public static readonly int identifyShifter2    = 10;
		public static readonly int minInviteCodeHead   = 1;
		public static readonly int maxInviteCodeHead   = 20;
		public static readonly int minInviteCodeShifter = 100_000_000;
		public static readonly int tokenExpireTime		= 60; //token過期時間
		public static readonly int requestIntervalTime	= 250; //兩次request間的毫秒間隔
		public static readonly int requestIntervalTimeServer = 200;
		/// <summary>
		/// 60*60*24*30 equals 2,592,000, counted in seconds.
		/// </summary>
		public static readonly int inheritExpireTime 	= 60*60*24*30; //獲得繼承碼的有效時間30天
		
		public static readonly String GalneviaAgent 	= "Galnevia.Co.Agent"; //渠道ID
		public static readonly String Region_Name	= "JP"; //地區
		public static readonly String AppVersion	= "2.0"; //版本類型
		public static readonly String AppVersion_Android 	= "F28B53A4D5F42DBEEB09B0F796358650"; //AppVersion - Android現有版本
		public static readonly String AppVersion_IOS		= "94592CCDA82288B599FE40E6394F4703"; //AppVersion - IOS現有版本
		public static readonly String AppVersion_Galnevia	= "GalneViaEditorAndStandAlone";
		public static readonly UInt16 protocolVersion_Android = 1022; //通訊協議 - Android目前使用版本
		public static readonly UInt16 protocolVersion_IOS    = 1022; //通訊協議 - IOS目前使用版本
		public static readonly UInt16 protocolVersion_Galnevia = 9999; //通訊協議
		
		public static readonly UInt16 ClientBuild	= 22; //Client版本號
		public static readonly UInt16 ServerBuild	= 28; //Server版本號
		
		public static readonly int maxCardItemCapacity = 200;
		public static readonly bool isAutoAdjustDBSchema = true;
	}
}

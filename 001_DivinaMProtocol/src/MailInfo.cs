using System;

namespace DivinaMProtocol 
{
	namespace Common
	{
		/// <summary>
		/// 每一封信件所能容納的資訊
		/// </summary>
		[Serializable]
		public class MailInfo
		{
			/// <summary>附件類型</summary>
			public enum AttachType : byte
			{
				/// <summary>附件是物品</summary>
				Item = 1,
				/// <summary>附件是金幣</summary>
				Gold = 2,
				/// <summary>附件是代幣</summary>
				Friend_Point = 3,
				/// <summary>附件是行動力</summary>
				Action_Point = 4,
				/// <summary>附件是鑽石</summary>
				Diamond = 5,
				/// <summary>附件是角色</summary>
				Card = 6,
			}

			/// <summary>
			/// 每一封郵件的流水號
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("a")]
			[System.ComponentModel.DefaultValue(0)]
			 
			public long m_mailID;
			
			/// <summary>
			/// 郵件主題
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("b")]
			[System.ComponentModel.DefaultValue(null)]
			public String m_Subject;
			
			/// <summary>
			/// 郵件內容
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("c")]
			[System.ComponentModel.DefaultValue(null)]
			public String m_Content;
			
			/// <summary>
			/// 附件類型
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("d")]
			//不帶附件
			[System.ComponentModel.DefaultValue(0)]
			public byte m_AttachType;

			/// <summary>
			/// 附件ID
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("e")]
			[System.ComponentModel.DefaultValue(0)]
			 
			public Int32 m_AttachID;
			
			/// <summary>
			/// 附件數量
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("f")]
			//不帶附件
			[System.ComponentModel.DefaultValue(0)]
			public short m_AttachNum;

			/// <summary>
			/// 回收時間
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("g")]
			[System.ComponentModel.DefaultValue(0)]
			 
			public Int32 m_RecycleTime;
			
			/// <summary>
			/// 投遞時間
			/// </summary>
			[JsonFx.Json.JsonNameAttribute("h")]
			[System.ComponentModel.DefaultValue(0)]
			 
			public Int32 m_DeliveryTime;
		}
	}
}

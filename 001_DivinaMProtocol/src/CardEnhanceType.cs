using System;

namespace DivinaMProtocol
{
	/// <summary>
	/// 卡片強化方式
	/// </summary>
	[Serializable]
	public enum CardEnhanceType : byte
	{
		/// <summary> HP </summary>
		HP = 0,
		/// <summary> ATK </summary>
		ATK = 1,
		/// <summary> DEF </summary>
		DEF = 2,
	}
}

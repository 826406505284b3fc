using DivinaMProtocol;

/// <summary>
/// VIP特权（画面用）
/// </summary>
public class VIPFuncInfo
{
	/// <summary>
	/// 显示用信息的种类
	/// </summary>
	public enum InfoType
	{
		/// <summary>特权类</summary>
		VIP,
		/// <summary>信息类</summary>
		Info,
		/// <summary>礼包类</summary>
		Gift
	}

	/// <summary>VIP信息类型</summary>
	public InfoType Type;
	/// <summary>VIP等级</summary>
	public int Level;
	/// <summary>图标名</summary>
	public string IconName;
	/// <summary>VIP功能类型</summary>
	public VIPFunction FuncType;
	/// <summary>true:New功能，false:非New</summary>
	public bool IsNew;
	/// <summary>此信息对应的福袋ID</summary>
	public int awardID;
}

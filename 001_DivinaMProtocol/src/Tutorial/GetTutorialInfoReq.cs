namespace DivinaMProtocol.Tutorial
{
	/// <summary>
	/// 進入場景時更新同步教學資料用
	/// </summary>
	public class GetTutorialInfoReq : GameServerReq
	{
	}
}

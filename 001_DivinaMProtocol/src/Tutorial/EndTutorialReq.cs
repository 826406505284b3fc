namespace DivinaMProtocol.Tutorial
{
	/// <summary>
	/// 要求結束教學
	/// </summary>
	public class EndTutorialReq : GameServerReq
	{
	}
}

using JsonFx.Json;

namespace DivinaMProtocol.Tutorial
{
	/// <summary>
	/// 跳過教學回應
	/// </summary>
	public class SkipTutorialRes : GameServerRes
	{
	}
}

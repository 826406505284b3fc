/*
 * Response carrying the ID of the tutorial now executing under key a.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Tutorial
{
	/// <summary>
	/// 要求開始一個教程的回應
	/// </summary>
	public class StartTutorialRes : GameServerRes
	{
		[JsonName("a")]
		public int executingID;
	}
}

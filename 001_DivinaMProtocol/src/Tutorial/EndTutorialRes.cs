/*
 * Carries one int tutorial ID under JSON key a.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Tutorial
{
	/// <summary>
	/// 要求結束教學的回應
	/// </summary>
	public class EndTutorialRes : GameServerRes
	{
		[JsonName("a")]
		public int id;
	}
}

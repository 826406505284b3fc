/*
 * Request to skip the tutorial whose ID is sent under key a.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Tutorial
{
	/// <summary>
	/// 跳過教學
	/// </summary>
	public class SkipTutorialReq : GameServerReq
	{
		[JsonName("a")]
		public int tutorialID;
	}
}

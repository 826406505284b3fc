/*
 * Response carrying a TutorialInfo in a field with no JsonName attribute.
 */
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Tutorial
{
	/// <summary>
	/// 教學資料
	/// </summary>
	public class GetTutorialInfoRes : GameServerRes
	{
		public TutorialInfo info;
	}
}

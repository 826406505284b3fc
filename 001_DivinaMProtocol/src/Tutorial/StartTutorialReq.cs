/*
 * Request to start the tutorial with the given ID, sent under key a.
 */
namespace DivinaMProtocol.Tutorial
{
	/// <summary>
	/// 要求開始一个教程
	/// </summary>
	public class StartTutorialReq : GameServerReq
	{
		[JsonFx.Json.JsonName("a")]
		public int id;
		
		public override long GetDBflag()
		{
			return 5497558139336L;
		}
	}
}

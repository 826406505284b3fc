namespace DivinaMProtocol
{
	namespace Player
	{
		/// <summary>
		///讓使用者再試一次的請求 通常是遇到HTTPCode為500的情況
		/// </summary>
		public class RetryReq : GameServerReq
		{

		}
	}
}

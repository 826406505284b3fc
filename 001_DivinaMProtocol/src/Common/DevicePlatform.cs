namespace DivinaMProtocol.Common
{
	/// <summary>
	/// 設備類型(openudid and galneviauid)
	/// </summary>
	public enum DevicePlatform : byte
	{
		/// <summary>
		/// IOS is 0, so an unset or default value reads as IOS.
		/// </summary>
		IOS = 0,
		ANDROID = 1,
	}
}

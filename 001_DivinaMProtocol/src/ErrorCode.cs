/*
 * Three Response subclasses whose constructors differ only in which Response_Result code they
 * preset in iResultValue: err_DBConnection, err_DBQuery or err_InvalidToken.
 */
namespace DivinaMProtocol
{
	/// <summary>
	/// 設定retry的server常規回覆
	/// </summary>
	public class RetryResponse : Response
	{
		public RetryResponse()
		{
			this.iResultValue = Response_Result.err_DBConnection;
		}
	}

	/// <summary>
	/// 設定abort的server常規回覆
	/// </summary>
	public class AbortResponse : Response
	{
		public AbortResponse()
		{
			this.iResultValue = Response_Result.err_DBQuery;
		}
	}

	/// <summary>
	/// 設定relogin的server常規回覆
	/// </summary>
	public class ReloginResponse : Response
	{
		public ReloginResponse()
		{
			this.iResultValue = Response_Result.err_InvalidToken;
		}
	}
}

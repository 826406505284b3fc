/*
 * Checks that DefaultSerializer sends ICommand requests and reads them back unchanged. A long
 * login request must come back field by field, with fewer bytes than its text. A short mail
 * request's bytes are taken apart by hand to reach its JSON body.
 */
using DivinaMProtocol;
using DivinaMProtocol.Login;
using DivinaMProtocol.Mail;
using Galnevia.Common;
using Xunit;

public class SerializerTests
{
	[Fact]
	public void LongRequestIsCompressedAndComesBackTheSame()
	{
		var serializer = new DefaultSerializer<ICommand>();
		var req = new ConnectToLoginServerReq
		{
			m_strAccount = new string('a', 150),
			m_strPassword = new string('p', 120),
			m_sSourceType = 3,
			m_ProtocolVersion = 7,
			m_sDeviceVersion = "1.0.4",
		};

		byte[] bytes = serializer.Serialize(req).ToByteArray();
		var back = Assert.IsType<ConnectToLoginServerReq>(serializer.DeSerialize(bytes));

		// The two strings alone are 150 + 120 = 270 characters, so a byte count under 270 holds
		// only if the body was shrunk.
		Assert.True(bytes.Length < 270, "the body is GZip-compressed");
		Assert.Equal(req.m_strAccount, back.m_strAccount);
		Assert.Equal(req.m_strPassword, back.m_strPassword);
		Assert.Equal(3, back.m_sSourceType);
		Assert.Equal(7, back.m_ProtocolVersion);
		Assert.Equal("1.0.4", back.m_sDeviceVersion);
	}

	[Fact]
	public void ShortRequestIsSentPlainUnderItsJsonNames()
	{
		var serializer = new DefaultSerializer<ICommand>();
		byte[] bytes = serializer.Serialize(new RetrieveMailReq { mailID = 42L }).ToByteArray();

		// The bytes read here are a two-byte length and that many bytes, then a flag byte, a
		// two-byte zero, a four-byte body length and the body as Base64 of UTF-8 text.
		int offset = 2 + System.BitConverter.ToUInt16(bytes, 0);
		Assert.True(System.BitConverter.ToBoolean(bytes, offset));
		Assert.Equal(0, System.BitConverter.ToUInt16(bytes, offset + 1));
		string body = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(
			System.Text.Encoding.UTF8.GetString(bytes, offset + 7, System.BitConverter.ToInt32(bytes, offset + 3))));
		// mailID is written under the JSON name "a".
		Assert.Contains("\"a\":42", body);
		Assert.Equal(42L, Assert.IsType<RetrieveMailReq>(serializer.DeSerialize(bytes)).mailID);
	}
}

/*
 * Request carrying a bug report with the client build, connection, hardware, OS, screen size,
 * memory, question type, description and contact address, all sent under the one-letter JSON keys
 * a to j.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public  class BugReportReq : GameServerReq
    {		
		/// <summary>
		/// The JsonName letters are the keys on the wire, so changing one breaks reading on the
		/// other side unless that side changes too.
		/// </summary>
		[JsonName("a"), System.ComponentModel.DefaultValue("")]
		public string ClientVersion;

        [JsonName("b"), System.ComponentModel.DefaultValue(0)]
        public short ConnectionType;

        [JsonName("c"), System.ComponentModel.DefaultValue("")]
        public string Hardware;

        [JsonName("d"), System.ComponentModel.DefaultValue("")]
        public string OS;

        [JsonName("e"), System.ComponentModel.DefaultValue(0)]
        public short DisplayWidth;

        [JsonName("f"), System.ComponentModel.DefaultValue(0)]
        public short DisplayHeight;

        [JsonName("g"), System.ComponentModel.DefaultValue(0)]
        public int Memory;

        [JsonName("h"), System.ComponentModel.DefaultValue(0)]
        public short QuestionType;

        [JsonName("i"), System.ComponentModel.DefaultValue("")]
        public string Description;

        [JsonName("j"), System.ComponentModel.DefaultValue("")]
        public string ContactMail;

        /// <summary>
        /// Overrides the GameServerReq flag with a constant for this request type.
        /// </summary>
        public override long GetDBflag()
        {
            return 9L;
        }
    }
}

/*
 * Defines request and response payloads with one-letter JSON keys. The request sends a stage
 * number, a comrade identifier and a byte group index, and has a fixed GetDBflag. The response
 * returns a StageDisplayPack and the comrade identifier.
 */
using JsonFx.Json;

using DivinaMProtocol.Common;
using System.ComponentModel;
namespace DivinaMProtocol.Battle
{
	public class BattleStartReq : GameServerReq
	{
		[JsonName("a")]
		[DefaultValue(0)]
		public int m_iStage;
        [JsonName("b")]
        [DefaultValue(0L)]
        public long m_iComradeIdentify;
        [JsonName("c")]
        [DefaultValue((byte)0)]
        public byte m_SelectGroupIndex;

        public override long GetDBflag()
        {
            System.Int64 flg = 49966L;
            return flg;
        }
	}

	public class BattleStartRes : GameServerRes
	{
		[JsonName("a")]
        [DefaultValue(null)]
		public StageDisplayPack m_Pack;

        [JsonName("b")]
        [DefaultValue(0L)]
        public long m_iComradeIdentify;
	}
}

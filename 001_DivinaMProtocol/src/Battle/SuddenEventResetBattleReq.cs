/*
 * The request sends one sudden event id and overrides GetDBflag with a fixed value. The response
 * returns a StageDisplayPack, which is null by default, and also carries an event id under key
 * "b".
 */
using JsonFx.Json;
using System.ComponentModel;
using DivinaMProtocol.Common;
namespace DivinaMProtocol.Battle
{
	public class SuddenEventResetBattleReq : GameServerReq
	{
		[JsonName("a")]
		[DefaultValue(0)]
		public int m_suddenEventID;
		
        public override long GetDBflag()
        {
			System.Int64 flg = 16777248L;
            return flg;
        }
	}
	
	public class SuddenEventResetBattleRes : GameServerRes
	{
		[JsonName("a")]
        [DefaultValue(null)]
		public StageDisplayPack m_Pack;
		
		[JsonName("b")]
		[DefaultValue(0)]
		public int m_suddenEventID;
	}
}

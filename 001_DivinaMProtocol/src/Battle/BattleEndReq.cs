/*
 * Defines request and response payloads whose fields use one-letter JSON keys. The request
 * overrides GetDBflag with a fixed value. The response returns a stage id and an AssistBattle,
 * which is null by default.
 */
using System.ComponentModel;
using JsonFx.Json;

using DivinaMProtocol.Common;
namespace DivinaMProtocol.Battle
{
    public class BattleEndReq : eGameServerReq
    {
        [JsonName("a")]
        [DefaultValue(false)]
        public bool m_bWinTheMatch;
        [JsonName("b")]
        [DefaultValue(0)]
        public int m_iFlexibleGold;
        [JsonName("c")]
        [DefaultValue(0)]
        public int m_survivalPoint;
        [JsonName("d")]
        [DefaultValue(false)]
        public bool m_bInLimitTime;
        [JsonName("e")]
        [DefaultValue(true)]
        public bool m_bAssistBattleExist;

        /// <summary>
        /// Returns long.MaxValue, so every bit below the sign bit is set. The value is the same on
        /// every call and does not depend on any field of the request.
        /// </summary>
        public override long GetDBflag()
        {
            System.Int64 flg = long.MaxValue;
            return flg;
        }
    }

    public class BattleEndRes : GameServerRes
    {
        [JsonName("a")]
        [DefaultValue(0)]
        public int m_iStageID;

        [JsonName("b")]
        [DefaultValue(null)]
        public AssistBattle m_AssistBattle;
    }
}

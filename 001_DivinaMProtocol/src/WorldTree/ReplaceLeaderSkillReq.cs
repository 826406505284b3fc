/*
 * Names a target card by long ID and a byte skill index.
 */
using JsonFx.Json;

namespace DivinaMProtocol.WorldTree
{
    public class ReplaceLeaderSkillReq : GameServerReq
    {
		[JsonName("a")]
		public long TargetCard;
		[JsonName("b")]
		public byte SkillIndex;
    }
}

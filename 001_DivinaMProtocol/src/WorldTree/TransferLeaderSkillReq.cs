/*
 * Leader-skill transfer request naming source and target cards by long ID, a byte skill index on
 * each side, and whether diamonds are used.
 */
using JsonFx.Json;

namespace DivinaMProtocol.WorldTree
{
    public class TransferLeaderSkillReq : GameServerReq
    {
		[JsonName("a")]
		public long SourceCard;
		
		[JsonName("b")]
		public long TargetCard;
		
		[JsonName("c")]
		public byte SourceSkillIndex;
		
		[JsonName("d")]
		public byte TargetSkillIndex;

        [JsonName("e")]
        public bool UseDiamond;
		
        public override long GetDBflag()
        {
            return 33554504L;
        }
    }
}

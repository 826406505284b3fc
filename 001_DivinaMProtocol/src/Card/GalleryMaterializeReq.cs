/*
 * The request sends a gallery id and overrides GetDBflag with a fixed value. The response returns
 * three values under keys "a" to "c": a new card unique id, a gallery id and an Int16 remaining
 * count.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Card
{
	public class GalleryMaterializeReq : GameServerReq
	{
		[JsonName("a")]
		[DefaultValue(0)]
		public int m_iGalleryID;
		
		public override long GetDBflag()
        {
			System.Int64 flg = 128L;
            return flg;
        }
	}
	
	public class GalleryMaterializeRes : GameServerRes
	{
		[JsonName("a")]
        [DefaultValue(0L)]
		public long m_iNewCardUniqueID;
		
		[JsonName("b")]
        [DefaultValue(0)]
		public int m_iGalleryID;

		[JsonName("c")]
        [DefaultValue(0)]
		public Int16 m_iRemainScrap;
	}
}

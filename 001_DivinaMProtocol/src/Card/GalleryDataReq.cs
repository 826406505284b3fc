/*
 * The request sends an Int32 update time. The response returns a list of GalleryData, which is
 * null by default, and its own update time under key "b".
 */
using System;
using System.Collections.Generic;

using JsonFx.Json;
using DivinaMProtocol.Common;
using System.ComponentModel;

namespace DivinaMProtocol.Card
{
	public class GalleryDataReq : GameServerReq
	{
		[JsonName("a")]
		[DefaultValue((Int32)0)]
		public Int32 m_nUpdateTime;
	}
	
	public class GalleryDataRes : GameServerRes
	{
		[JsonName("a")]
        [DefaultValue(null)]
		public List<GalleryData> m_GalleryList;
		[JsonName("b")]
		[DefaultValue((Int32)0)]
		public Int32 m_nUpdateTime;
	}
}

/*
 * Describes stage results. A StageDisplayPack holds stage totals and a string-keyed dictionary of
 * SceneDisplayPack entries; each scene lists its mob ids, dropped cards and dropped gallery
 * fragments. The Dispose methods of both packs do nothing beyond clearing collections.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using System.Collections.Generic;

namespace DivinaMProtocol.Common
{
    [Serializable]
    public class DropCardInfo
    {
		[JsonName("a")]
		[DefaultValue(0)]
		public int Scene;
		[JsonName("b")]
		[DefaultValue(0)]
		public int SourceMob;
		[JsonName("c")]
		[DefaultValue(0)]
		public Int16 Level;
		[JsonName("d")]
		[DefaultValue(0)]
		public byte Rare;
    }

    [Serializable]
    public class DropGalleryFragment
    {
        [JsonName("a")]
        [DefaultValue(0)]
        public int Scene;
        [JsonName("b")]
        [DefaultValue(0)]
        public int SourceMob;
        [JsonName("c")]
        [DefaultValue(0)]
        public Int16 Amount;
    }

	[Serializable]
	public class SceneDisplayPack : IDisposable
	{
		/// <summary>
		/// This class uses keys "a" to "d", "f", "g" and "h"; a new field needs a different key.
		/// </summary>
		[JsonName("f")]
		public List<int> listMobID = new List<int>();

		/// <summary>
		/// Clears listDropCard only; listMobID and listDropFragment keep their items.
		/// </summary>
		public void Dispose()
		{
			listDropCard.Clear();
		}

        [JsonName("a")]
        [DefaultValue(0)]
        public int m_iSceneID;
        [JsonName("b")]
        [DefaultValue(0)]
        public int m_iDropGold;
        [JsonName("c")]
        [DefaultValue(0)]
        public int m_iFlexibleGold;
        [JsonName("d")]
        [DefaultValue(0)]
		public int m_iBossID;
        [JsonName("g")]
        public List<DropCardInfo> listDropCard = new List<DropCardInfo>();
		[JsonName("h")]
		public List<DropGalleryFragment> listDropFragment = new List<DropGalleryFragment>();
	}

	[Serializable]
	public class StageDisplayPack : IDisposable
	{
		/// <summary>
		/// This class uses keys "a" to "n"; a new field needs a letter outside that range.
		/// </summary>
		[JsonName("h")]
		public Dictionary<string,SceneDisplayPack> dicSceneTreasure = new Dictionary<string, SceneDisplayPack>();

		/// <summary>
		/// Clears the scene dictionary without calling Dispose on the SceneDisplayPack values it
		/// held.
		/// </summary>
		public void Dispose()
		{
			dicSceneTreasure.Clear();
		}

		[JsonName("a")]
        [DefaultValue(0)]
        public int m_iStageID;
        [JsonName("b")]
        [DefaultValue(0)]
        public int m_iDropGold;
        [JsonName("c")]
        [DefaultValue(0)]
        public int m_iFlexibleGold;
        [JsonName("d")]
        [DefaultValue(0)]
        public Int16 m_iNormalDrop;
		[JsonName("e")]
        [DefaultValue(0)]
        public int m_iNormalID;
		[JsonName("f")]
        [DefaultValue(0)]
        public int m_iExchangeTime;
        [JsonName("g")]
        [DefaultValue(0)]
        public byte m_SelectGroupIndex;
		[JsonName("i")]
        [DefaultValue(0)]
        public int m_iIncreaseEXP;
		[JsonName("j")]
        [DefaultValue(0)]
        public int m_iGoldBonus;
		[JsonName("k")]
        [DefaultValue(0)]
        public Int16 m_iFriendPoint;
        /// <summary>
        /// Null by default, unlike the collections initialized above, so readers must check for
        /// null before use.
        /// </summary>
        [JsonName("l")]
        [DefaultValue(null)]
        public List<Int32> m_listSuddenEvent;
        [JsonName("m")]
        [DefaultValue(null)]
        public AssistBattle m_AssistBattle;
        [JsonName("n")]
        [DefaultValue(0)]
        public int m_iIncreaseCharacterExp;
	}
}

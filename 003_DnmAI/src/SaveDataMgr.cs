/*
 * Holds per-battle state for a stage run: the stage's scene list, server-sent drop and treasure
 * data, sudden events, the scene's mob pool, pre-battle snapshots and reward figures. InitSaveData
 * clears old state and loads a stage, either from a server StageDisplayPack or from a bare stage
 * ID. EnterBattleScene then copies the current scene's card and fragment drops, and mobs are
 * registered with AddMob before AssignDrop spreads drops over them. SaveOldExpAndGold records
 * experience, gold, backpack stacks and party cards before battle, so the post-process getters can
 * work out what was gained. ReturnToMain picks the main-scene page to load from the battle type
 * and world progress.
 */
using UnityEngine;
using System.Collections.Generic;
using Creature;
using DnmAI;
using Galnevia.Common;
using DivinaMProtocol.Common;
using System;

public class SaveDataMgr : ModuleBase<SaveDataMgr>
{
	#region 変数
	#region Parameter
	// 通常戦闘から終了通知で戻ってきた時用ｆ
	public bool SwitchScene = false;

	//突然イベント
	public List<SUDDEN> m_ListSudden = new List<SUDDEN>();

	//CHEAT CODE 突然イベントのID List
	public List<int> m_ListCheatEventID = new List<int>();
	/// <summary>
	/// Sudden-event IDs kept between stages by SaveEventIDToTempList; AnalysisStagePack uses them
	/// when a stage pack carries no event list, and AddSuddenEvent nulls this list after use.
	/// </summary>
	private List<int> m_ListTempEventID;

	// ワールドレイド
	public CBoss m_Boss;

	// アシストバトル
	public AssistInfo m_AssistInfo;

	#region 報酬

	public int GetItem { get; set; }

	public int GetCard { get; set; }

	public ulong GetGold { get; set; }

	#endregion

	public int SurvivalStageNumber { get; set; }

	public int SurvivalPoints { get; set; }

	#region ユニットリスト
	//unique update 合併
	Dictionary<string, DivinaMProtocol.Common.SceneDisplayPack> dicSceneTreasure = null;
	// クリア通知から帰ってきたときこのシーンにまだ登場してないドロップカードのリスト
	private List<DropCardInfo> m_CurrentDropCardInfo;
	// クリア通知から帰ってきたときこのシーンにまだ登場してないドロップカケラのリスト
	private List<DropGalleryFragment> m_CurrentDropFragmentInfo;
	// 戦場にあるMobのリスト
	Dictionary<long, CCreature> m_SceneMobPool;

	//戦場のオブジェクト
	public bool	m_bShowLabelHP = true;
	#endregion 

	#region EXP,Gold Valut
	//中に入る前の経験値,お金
	public Dictionary<long, ActorLevelUpData> m_dicActorLvUpData = new Dictionary<long, ActorLevelUpData>();

	/// <summary>
	/// Battle Result ScriptableObject
	/// </summary>
	public Dictionary<long, ActorSaveData> m_dicActorSaveData = new Dictionary<long, ActorSaveData>();

	//戦闘開始前の経験値、お金
	public int OldEXP { get; private set; }

	public int OldGold { get; private set; }

	#endregion

	#region StageData
	public List<int> StageSceneList { get; set; }
	public int CurrentStageSceneListIndex { get; set; }

	/// <summary>
	/// Returns 0 when no scene list is loaded. When the index has run past the end, it returns the
	/// last scene instead of throwing. Example: list [101,102,103] with index 3 gives 103, and
	/// index 1 gives 102.
	/// </summary>
	public int CurrentSceneID 
	{ 
		get 
		{ 
			if (StageSceneList == null || StageSceneList.Count == 0)
				return 0;
			return StageSceneList.Count > 0 && CurrentStageSceneListIndex < StageSceneList.Count ? StageSceneList[CurrentStageSceneListIndex] : StageSceneList[StageSceneList.Count - 1];
		}
	}

	public int SceneListCount
	{
		get
		{
			if (StageSceneList == null)
				return 0;
			return StageSceneList.Count;
		}
	}

	//正直クリアしたときの追加金
	//ステージ単元報酬の正直クリアは+○％されるように
	public int DropGold { get; private set; }

	//戦闘しだいでもらうお金
	public int FlexibleGold { get; private set; }

	//突然事件イベントなどによるステータス効果で加わったお金
	public int GoldBonus { get; private set; }

	public int BonusMoney { get; private set; }

	public int TimeBonusMoney { get; private set; }

	//通常ドロップ個数
	private int NormalDropNumber { get; set; }
	private string CurrentSceneIDStr { get; set; }
	#endregion
	#endregion
	#endregion

	#region 関数
	/// <summary>
	/// Resolves the pack for CurrentSceneIDStr, which EnterBattleScene sets. It needs
	/// dicSceneTreasure to be non-null whenever CurrentSceneIDStr is non-empty.
	/// </summary>
	private DivinaMProtocol.Common.SceneDisplayPack CurrentSceneData 
	{
		get 
		{
			if (!string.IsNullOrEmpty (CurrentSceneIDStr) && dicSceneTreasure.ContainsKey (CurrentSceneIDStr))
				return dicSceneTreasure [CurrentSceneIDStr];
			return null;
		}
	}
	private int CurrentSceneMobListIndex { get; set; }

	#region Gold

	public Dictionary<string, NotifyItemInfo> DropItem { private get; set; }
	
	public Dictionary<string, NotifyCardInfo> DropCard { private get; set; }
	
	#endregion

	/// <summary>
	/// Returns null for both a missing and an empty list, so callers see one "no drama" case.
	/// </summary>
	public List<int> BattleDramaIDList 
	{
		get
		{
			if (battleDramaIDList == null || battleDramaIDList.Count <= 0)
				return null;
			return battleDramaIDList;
		}
	}
	#region Basic

	public override void Initialize()
	{
	}

	public override void Dispose()
	{
		
	}

	public override void Startup()
	{
	}
	#endregion

	public void AddActorSaveData(long nID, ActorSaveData SaveData)
	{
		if(m_dicActorSaveData == null)
			return;

		if(SaveData == null) return;

		bool bContain = m_dicActorSaveData.ContainsKey(nID);
		if(bContain == false) {
			m_dicActorSaveData.Add(nID, SaveData);
		}
		else {
			m_dicActorSaveData[nID] = SaveData;
		}
	}

	public ActorSaveData GetActorSaveData(long nID)
	{
		if(m_dicActorSaveData == null)
			return null;

		bool bContain = m_dicActorSaveData.ContainsKey(nID);
		if(bContain == false) {
			return null;
		}

		return (m_dicActorSaveData[nID]);
	}

	/// <summary>
	/// Clears the data.
	/// </summary>
	public void ClearData()
	{
		if (m_dicActorSaveData != null)
			m_dicActorSaveData.Clear();

		if (m_ListSudden != null)
			m_ListSudden.Clear();

		//BattleScene
		GetItem = 0;
		GetCard = 0;
		GetGold = 0;

		dicSceneTreasure = null;
		m_CurrentDropCardInfo = null;
		m_CurrentDropFragmentInfo = null;

		// In a sudden-event battle the mob pool survives into the next load with only its drop
		// counters zeroed; otherwise it is dropped and AddMob rebuilds it.
		if (!ModuleBase<BattleModule>.Instance.IsSuddenEventBattle)
			m_SceneMobPool = null;
		else
			ClearMobDropData ();

		NormalDropNumber = 0;
		StageSceneList = null;
		CurrentStageSceneListIndex = 0;
		CurrentSceneIDStr = null;		
		CurrentSceneMobListIndex = 0;

		DropItem = null;
		DropCard = null;
		if (battleDramaIDList != null && battleDramaIDList.Count > 0)
			battleDramaIDList.Clear();

		//ワールドレイド
		SurvivalStageNumber = 1;
		SurvivalPoints = 0;

		//バックパック
		dicBackpackItemNumber = null;

		m_Boss = null;
	}

	public void InitSaveData(object serverData)
	{
		// serverData's runtime type must match the battle type: a StageDisplayPack for Normal,
		// Activity and Living, and a boxed int stage ID for PVP and ASSIST. Any other type makes
		// the cast throw. A null pack or a non-positive ID returns before ClearData, so the
		// previous battle's state is left as it was. Other battle types do nothing.
		switch (ModuleBase<BattleModule>.Instance.GetBattleType()) 
		{
		case BattleType.Normal:
		case BattleType.Activity:
		case BattleType.Living:
			DivinaMProtocol.Common.StageDisplayPack data = (DivinaMProtocol.Common.StageDisplayPack)serverData;
			if (data == null)
				return;

			ClearData ();
			AnalysisStagePack (data);
			break;
		case BattleType.PVP:
		case BattleType.ASSIST:
			int stageID = (int)serverData;
			if (stageID <= 0)
				return;

			ClearData ();
			EnterBattleStage (stageID);
			break;
		}
	}

	/// <summary>
	/// Only this path sets dicSceneTreasure. PVP and ASSIST loads leave it null, so
	/// EnterBattleScene and the scene-pack lookups return early for them.
	/// </summary>
	private void AnalysisStagePack(DivinaMProtocol.Common.StageDisplayPack pack)
	{
		if (pack == null)
			return;
		
		//unique update 合併
		dicSceneTreasure = pack.dicSceneTreasure;
		
		NormalDropNumber 	= pack.m_iNormalDrop;
		
		DropGold 			= pack.m_iDropGold;
		
		FlexibleGold 		= pack.m_iFlexibleGold;
		
		GoldBonus 			= pack.m_iGoldBonus;
		
		//サーバから来たステージ情報を記録
		EnterBattleStage (pack.m_iStageID);

		//サーバから来たSUDDENのリストを記録する
		if (pack.m_listSuddenEvent == null && m_ListTempEventID != null) {
			AddSuddenEvent (m_ListTempEventID);
		} else {
			AddSuddenEvent (pack.m_listSuddenEvent);
		}
		BattleSceneLoader.m_sCheatCodeSceneID = 0;
	}

	/// <summary>
	/// Always replaces StageSceneList, even when the STAGE row is missing. In that case the list
	/// stays empty and CurrentSceneID reads 0.
	/// </summary>
	public void EnterBattleStage(int stageID)
	{
		StageSceneList = new List<int> ();
		// The ID goes through ConstDataUtil.FullToHalf before the table lookup.
		stageID = ConstDataUtil.FullToHalf (stageID);
		STAGE stageTableData = ConstDataUtil.GetRowData<STAGE> (ConstDataTables.STAGE, stageID);
		if (stageTableData != null) 
		{
			// Reads columns n_SCENE_ID_1 to n_SCENE_ID_6 in order and keeps only positive values.
			// Example: 11, 12, 0, 0, 0, 0 gives a two-scene stage [11,12].
			for (int i = 1; i <= 6; ++i) 
			{
				string strField = "n_SCENE_ID_" + i;
				int sceneID = stageTableData.Field<int>(strField);
				if (sceneID > 0)
					StageSceneList.Add (sceneID);
			}

			BonusMoney 	= stageTableData.n_FINAL_MONEY; 

			stageMoney 	= stageTableData.n_MONEY;
		}
	}
	
	public void EnterBattleScene()
	{
		// Must run after InitSaveData. Each call clears and refills the drop lists for the scene
		// at CurrentStageSceneListIndex.
		if(CurrentSceneID < 0 || dicSceneTreasure == null)
			return;

		if (m_CurrentDropCardInfo == null)
			m_CurrentDropCardInfo = new List<DropCardInfo>();

		if (m_CurrentDropFragmentInfo == null)
			m_CurrentDropFragmentInfo = new List<DropGalleryFragment>();

		if(m_CurrentDropCardInfo != null && m_CurrentDropCardInfo.Count > 0)
			m_CurrentDropCardInfo.Clear();

		if(m_CurrentDropFragmentInfo != null && m_CurrentDropFragmentInfo.Count > 0)
			m_CurrentDropFragmentInfo.Clear();
		
		CurrentSceneMobListIndex = 0;
		// dicSceneTreasure is keyed by the scene ID's decimal string, so the int is converted
		// before the lookup.
		CurrentSceneIDStr = CurrentSceneID.ToString();
		if(dicSceneTreasure.ContainsKey(CurrentSceneIDStr) && CurrentSceneData != null)
		{
			foreach(DropCardInfo cardInfo in CurrentSceneData.listDropCard)
				m_CurrentDropCardInfo.Add(cardInfo);

			foreach(DropGalleryFragment fragment in CurrentSceneData.listDropFragment)
				m_CurrentDropFragmentInfo.Add(fragment);
		}
		#region ワールドレイド
		// In a world raid the boss's fragment drop is added as one more fragment entry, with the
		// boss's table ID as its source mob. AssignDropFragment can then hand it only to a CMob
		// with that ID.
		if(ModuleBase<SaveDataMgr>.Instance.m_Boss != null)
		{
			DropGalleryFragment fragment = new DropGalleryFragment();
			fragment.SourceMob = ModuleBase<SaveDataMgr>.Instance.m_Boss.m_ConstData.n_ID;
			fragment.Amount = (short)ModuleBase<SaveDataMgr>.Instance.m_Boss.m_DropAttr.m_nDropFragmentNumber;
			m_CurrentDropFragmentInfo.Add(fragment);
		}
		#endregion
	}
	
	public void AssignDrop()
	{
		// PVP and Living battles get no drop assignment. For the other types the three assigners
		// run in sequence, each on its own counter in m_DropAttr.
		if(ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.PVP)
			return;

	    if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.Living)
	        return;
        
		AssignDropItem();
		
		AssignDropCard();		

		AssignDropFragment();
	}
	
	/// <summary>
	/// Hands out the current scene's mob IDs one per call and returns -1 when they run out or no
	/// scene pack is loaded. Example: listMobID [7,8] gives 7, 8, then -1. The position restarts
	/// only when EnterBattleScene or ClearData runs.
	/// </summary>
	public int GetNextMobID()
	{
		if(CurrentSceneData != null && CurrentSceneMobListIndex < CurrentSceneData.listMobID.Count)
		{
			CurrentSceneMobListIndex ++;
			return (int)CurrentSceneData.listMobID[CurrentSceneMobListIndex - 1];
		}
		return -1;
	}
	
	public int GetBossID()
	{
		if(CurrentSceneData == null)
			return 0;
		return CurrentSceneData.m_iBossID;
	}

	public bool HaveGodGift()
	{
		if(dicSceneTreasure == null || CurrentSceneData == null)
			return false;

		return false;
	}
	
	public int GetGodGiftNumber()
	{
		if(dicSceneTreasure == null || CurrentSceneData == null)
			return 0;

		return 0;
	}

	public int GetBoxMobNumber()
	{
		if(dicSceneTreasure == null || CurrentSceneData == null)
			return 0;

		return 0;
	}
	
	/// <summary>
	/// Pool keys are the caller's; the drop assigners later look mobs up by
	/// m_Attribute.m_nIdentify, so the two must agree for a chosen mob to receive its drop.
	/// </summary>
	public void AddMob(long nKey, CCreature creature)
	{
		if(m_SceneMobPool == null)
			m_SceneMobPool = new Dictionary<long, CCreature>();
		
		if(m_SceneMobPool != null)
		{			
			if(!m_SceneMobPool.ContainsKey(nKey))			
				m_SceneMobPool.Add(nKey, creature);
			else
			{
				m_SceneMobPool.Clear();
				m_SceneMobPool.Add(nKey, creature);
			}
		}
	}
	
		/// <summary>
		/// Splits NormalDropNumber at random across eligible mobs. mobCount counts only eligible
		/// mobs, so the "last mob takes the rest" branch fires on the final eligible entry.
		/// Without it, leftovers stay unassigned.
		/// </summary>
		private void AssignDropItem()
	{
		if(m_SceneMobPool == null)
			return;

		if (NormalDropNumber <= 0)
			return;

		// Worked split: 5 items over 3 eligible mobs. The first gets rand.Next(0,5), for example
		// 2, leaving 3. The second gets Next(0,3), for example 1, leaving 2. The third reaches
		// mobCount 1 and takes 2. Next's upper bound is exclusive, so a mob never takes the whole
		// remainder before the last one.
		System.Random rand = new System.Random();
		int mobCount = 0;
		foreach(KeyValuePair<long, CCreature> kvp in m_SceneMobPool)
		{
			if(CanDropItem(kvp.Value))
				mobCount++;
		}
		foreach(KeyValuePair<long, CCreature> kvp in m_SceneMobPool)
		{
			if(NormalDropNumber <= 0)
				break;
			CCreature creature = kvp.Value as CCreature;
			if(creature == null)
				continue;

			CBoss boss = null;
			if(creature.IsBoss)
				boss = creature as CBoss;

			// Outside sudden-event battles, bosses of type 1 are excluded. Inside them, only
			// type-1 bosses qualify. These rules must stay in step with CanDropItem, or mobCount
			// will not match the mobs this loop visits.
			if(boss != null && !ModuleBase<BattleModule>.Instance.IsSuddenEventBattle && boss.m_nBossType == 1)
				continue;

			if(ModuleBase<BattleModule>.Instance.IsSuddenEventBattle)
			{
				if(boss == null)
					continue;
				if(boss.m_nBossType != 1)
					continue;
			}
			
			if(mobCount == 1)
			{
				creature.m_DropAttr.m_nDropItemNumber = NormalDropNumber;
				NormalDropNumber = 0;
				break;
			}
			int itemNumber = rand.Next(0, NormalDropNumber);
			
			creature.m_DropAttr.m_nDropItemNumber = itemNumber;
			NormalDropNumber -= itemNumber;
			mobCount -= 1;
		}		
	}
	
	private bool CanDropItem(CCreature creature)
	{
		if(creature == null)
			return false;
		CBoss boss = creature.IsBoss ? creature as CBoss : null;
		if(ModuleBase<BattleModule>.Instance.IsSuddenEventBattle)
			return boss != null && boss.m_nBossType == 1;
		return !(boss != null && boss.m_nBossType == 1);
	}

	/// <summary>
	/// For each card entry, the candidates are pooled CMobs whose table ID equals SourceMob and
	/// that hold no card yet, and one of them is picked at random and gets one card. Example: two
	/// entries for the same source and three matching mobs give two different mobs a card. A third
	/// entry against a single remaining matching mob would be skipped once that mob holds a card.
	/// </summary>
	private void AssignDropCard()
	{
		if(m_SceneMobPool == null || m_CurrentDropCardInfo == null || m_CurrentDropCardInfo.Count <= 0)
			return;
		
		List<long> removeDuplicateMobList = new List<long>();
		
		System.Random rand = new System.Random();
		for(int i=0; i<m_CurrentDropCardInfo.Count; i++)
		{
			DropCardInfo dropInfo = m_CurrentDropCardInfo[i];
			if(dropInfo == null)
				continue;
			
			removeDuplicateMobList.Clear();
			
			foreach(KeyValuePair<long, CCreature> kvp in m_SceneMobPool)
			{
				CMob mob = kvp.Value as CMob;
				if(mob == null)
					continue;

				if(mob.m_DropAttr.m_nDropCardNumber > 0)
					continue;
				
				if(mob.m_ConstData.n_ID == dropInfo.SourceMob)
					removeDuplicateMobList.Add(mob.m_Attribute.m_nIdentify);
			}
			
			if(removeDuplicateMobList.Count == 0)
				continue;
			
			int index = rand.Next(0, removeDuplicateMobList.Count);
			if(m_SceneMobPool.ContainsKey(removeDuplicateMobList[index]))
				m_SceneMobPool[removeDuplicateMobList[index]].m_DropAttr.m_nDropCardNumber = 1;
		}
		
	}
	
	/// <summary>
	/// Works like AssignDropCard, but the chosen mob gets the entry's Amount as its fragment count.
	/// A mob that already holds fragments is not picked again, so entries with the same source are
	/// spread over different mobs.
	/// </summary>
	private void AssignDropFragment()
	{
		if(m_SceneMobPool == null || m_CurrentDropFragmentInfo == null || m_CurrentDropFragmentInfo.Count <= 0)
			return;
		
		List<long> removeDuplicateMobList = new List<long>();
		
		System.Random rand = new System.Random();
		for(int i=0; i<m_CurrentDropFragmentInfo.Count; i++)
		{
			DropGalleryFragment dropInfo = m_CurrentDropFragmentInfo[i];
			if(dropInfo == null)
				continue;
			
			removeDuplicateMobList.Clear();
			
			foreach(KeyValuePair<long, CCreature> kvp in m_SceneMobPool)
			{
				CMob mob = kvp.Value as CMob;
				if(mob == null)
					continue;
				
				if(mob.m_DropAttr.m_nDropFragmentNumber > 0)
					continue;
				
				if(mob.m_ConstData.n_ID == dropInfo.SourceMob)
					removeDuplicateMobList.Add(mob.m_Attribute.m_nIdentify);
			}
			
			if(removeDuplicateMobList.Count == 0)
				continue;
			
			int index = rand.Next(0, removeDuplicateMobList.Count);
			if(m_SceneMobPool.ContainsKey(removeDuplicateMobList[index]))
				m_SceneMobPool[removeDuplicateMobList[index]].m_DropAttr.m_nDropFragmentNumber = dropInfo.Amount;
		}
		
	}

	#region postProcess
	/// <summary>
	/// Outer keys are item unique IDs as strings, and inner keys are NotifyType names read with
	/// Enum.Parse. Only Add entries produce a sprite: entries with an unparsable key, no backpack
	/// item or no icon are skipped. The list holds one icon per notified item, whatever the
	/// quantity gained.
	/// </summary>
	public List<string> GetDropItemSpriteName()
	{
		if(DropItem == null)
			return null;

		List<string> itemSpriteNameList = new List<string>();

		// groupid: /*group ID or Unique ID*/ , "type": /*NotifyType*/, "itemid":/* ID or UniqueID */ 
		foreach(KeyValuePair<string, NotifyItemInfo> pair1 in DropItem)
		{
			foreach(KeyValuePair<string, long> pair2 in pair1.Value.dicNotifyInfo)
			{
				DivinaMProtocol.Common.NotifyItemInfo.NotifyType type = (DivinaMProtocol.Common.NotifyItemInfo.NotifyType)Enum.Parse(typeof(DivinaMProtocol.Common.NotifyItemInfo.NotifyType), pair2.Key);
				switch(type)
				{
					#region case NotifyType.None
					case DivinaMProtocol.Common.NotifyItemInfo.NotifyType.None:
					break;
					#endregion
					#region case NotifyType.UniqueID
					case DivinaMProtocol.Common.NotifyItemInfo.NotifyType.Add:
					{
						long itemUID;
						if(!long.TryParse(pair1.Key,out itemUID))
							continue;
						Debug.Log((itemUID).ToString()+" : "+pair2.Value.ToString());
						BackpackItem item  = ModuleBase<ItemModule>.Instance.FindItemByUID (itemUID);
						if(item != null)
							{
								string itemIcon = ConstDataUtil.GetItemIcon(item.ItemID);
								if(itemIcon == null)
									continue;
								itemSpriteNameList.Add(itemIcon);
							}
						break;
					}
					#endregion
				}
			}
		}

		return itemSpriteNameList;
	}

	/// <summary>
	/// 获得掉落物品的id列表
	/// </summary>
	/// <returns>The drop item I.</returns>
	public List<int> GetDropItemIDList()
	{
		if(DropItem == null)
			return null;
		
		List<int> itemidList = new List<int>();
		
		foreach(KeyValuePair<string, NotifyItemInfo> pair1 in DropItem)
		{
			foreach(KeyValuePair<string, long> pair2 in pair1.Value.dicNotifyInfo)
			{
				DivinaMProtocol.Common.NotifyItemInfo.NotifyType type = (DivinaMProtocol.Common.NotifyItemInfo.NotifyType)Enum.Parse(typeof(DivinaMProtocol.Common.NotifyItemInfo.NotifyType), pair2.Key);
				switch(type)
				{
					#region case NotifyType.None
					case DivinaMProtocol.Common.NotifyItemInfo.NotifyType.None:
					break;
					#endregion
					#region case NotifyType.UniqueID
					case DivinaMProtocol.Common.NotifyItemInfo.NotifyType.Add:
					{
						long itemUID;
						if(!long.TryParse(pair1.Key,out itemUID))
							continue;
						BackpackItem item  = ModuleBase<ItemModule>.Instance.FindItemByUID (itemUID);
						if(item != null){		
							// Repeats the item ID once for each unit gained since the pre-battle
							// snapshot. Example: a stack of 3 before and 5 now adds the ID twice.
							// Without a snapshot the whole stack counts as gained.
							int addNum = GetAddNumberByItemID(item.UniqueID, item.StackNum);
							for(int i = 0; i < addNum; i++)
								itemidList.Add (item.ItemID);
						}
						break;
					}
					#endregion
				}
			}
		}
		
		return itemidList;
	}

	/// <summary>
	/// 获得掉落卡片的id列表
	/// </summary>
	/// <returns>The drop card IDs.</returns>
	public List<int> GetDropCardIDList()
	{
		if(DropCard == null)
			return null;
		
		List<int> cardidList = new List<int>();
		
		foreach(KeyValuePair<string, NotifyCardInfo> pair1 in DropCard)
		{
			foreach(KeyValuePair<string, long> pair2 in pair1.Value.dicNotifyInfo)
			{
				DivinaMProtocol.Common.NotifyCardInfo.NotifyType type = (DivinaMProtocol.Common.NotifyCardInfo.NotifyType)Enum.Parse(typeof(DivinaMProtocol.Common.NotifyCardInfo.NotifyType), pair2.Key);
				switch(type)
				{
					#region case NotifyType.None
					case DivinaMProtocol.Common.NotifyCardInfo.NotifyType.None:
					break;
					#endregion
					#region case NotifyType.UniqueID
					case DivinaMProtocol.Common.NotifyCardInfo.NotifyType.Add:
					{
						// For cards, the inner value of an Add entry is used directly as the card
						// ID.
						cardidList.Add((int)pair2.Value);
						break;
					}
					#endregion
				}
			}
		}
		
		return cardidList;
	}

	public List<DropGalleryFragment> GetDropFragmentList()
	{
		// Returns the live list that EnterBattleScene fills, not a copy. It is null before the
		// first scene and after ClearData.
		return m_CurrentDropFragmentInfo;
	}
	#endregion

	/// <summary>
	/// Call this before battle: GetDropItemIDList measures gains against the stack counts recorded
	/// here. Backpack unique IDs must be distinct, since Dictionary.Add throws on a duplicate key.
	/// </summary>
	public void SaveOldExpAndGold()
	{
		OldEXP 	= ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp;
		
		OldGold = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold;

		#region  バックパック

		if (dicBackpackItemNumber == null) {
			dicBackpackItemNumber = new Dictionary<long, int> ();
		} else {
			dicBackpackItemNumber.Clear ();
		}

		if (ModuleBase<ItemModule>.Instance.ItemList != null) {
			foreach (BackpackItem item in ModuleBase<ItemModule>.Instance.ItemList) {
				if (item == null)
					continue;
				dicBackpackItemNumber.Add (item.UniqueID, (int)item.StackNum);
			}
		}
		
		#endregion

		SaveActorBeforeData ();
	}

	public void SaveActorBeforeData()
	{
		if(m_dicActorLvUpData == null)
			return;

		m_dicActorLvUpData.Clear();

		PartyItem partyItem = ModuleBase<BattleModule>.Instance.GetParty ();
		if (partyItem == null)
			return;

		if (partyItem.MemberList == null)
			return;

		// Skips null, empty, friend and non-positive-ID slots. Before and after data both start
		// from the card's current state, and entries are stored under the slot's UniqueID, which
		// is also the key GetActorLevelUpData uses.
		for (int index = 0; index < partyItem.MemberList.Count; index++) {
			CardSlot cardSlot = partyItem.MemberList [index];
			if (cardSlot == null)
				continue;

			if (cardSlot.IsEmpty)
				continue;

			if (cardSlot.IsFriend)
				continue;

			if (cardSlot.UniqueID <= 0)
				continue;

			CardItem cardItem = cardSlot.CurrentItem;
			if (cardItem == null)
				continue;

			if (m_dicActorLvUpData.ContainsKey (cardItem.UniqueID))
				continue;
			
			ActorLevelUpData data = new ActorLevelUpData ();

			data.m_nUniqueID = cardItem.UniqueID;
			data.m_BeforeData.SetData (cardItem);
			data.m_AfterData.SetData (cardItem);
			m_dicActorLvUpData.Add (cardSlot.UniqueID, data);
			
		}
    }
	
	public ActorLevelUpData GetActorLevelUpData(long nActorID)
	{
		if(m_dicActorLvUpData == null)
			return null;

		if(!m_dicActorLvUpData.ContainsKey(nActorID))
			return null;

		return m_dicActorLvUpData[nActorID];
	}

	#region SUDDEN

	/// <summary>
	/// Sudden Event 存進該Controller的變數中
	/// </summary>
	/// <param name="ListEventID"></param>
	public void AddSuddenEvent(List<int> ListEventID)
	{
		// A null list leaves the current events as they are. Otherwise m_ListSudden is rebuilt:
		// first the server IDs that resolve to a SUDDEN row, then the cheat IDs that the server
		// list does not already contain.
		if(ListEventID == null)	return;

		if(m_ListSudden == null)
			m_ListSudden = new List<SUDDEN>();
		m_ListSudden.Clear();
		
		//serverから来る突然イベント
		for( int index = 0; index < ListEventID.Count ; index++)
		{
			int nEventID = ListEventID[index];
			if(nEventID <= 0)
				continue;
			SUDDEN suddenEvent =  ConstDataUtil.GetRowData<SUDDEN>( nEventID );
			if(suddenEvent == null)
				continue;

			m_ListSudden.Add(suddenEvent);
			Debug.Log(string.Format("接收突發事件--m_ListSudden.Add({0})", nEventID));
		}
		
		//唯一cheatcodeによる突然イベント
		for(int icheat = 0; icheat < m_ListCheatEventID.Count; icheat ++)
		{
			int nEventID = m_ListCheatEventID[icheat];
			if(nEventID <= 0)
				continue;
			if(ListEventID.Contains(nEventID))
				continue;
			SUDDEN suddenEvent =  ConstDataUtil.GetRowData<SUDDEN>(nEventID);
			if(suddenEvent == null)
			    continue;
			
			m_ListSudden.Add(suddenEvent);
			Debug.Log(string.Format("cheatcode突發事件--m_ListSudden.Add({0})", nEventID));
		}

		if(m_ListTempEventID != null)
			m_ListTempEventID = null;
	}

	/// <summary>
	/// Returns the first loaded event whose n_TYPE matches, so list order decides between two
	/// events of the same type. It returns null when none matches.
	/// </summary>
	public SUDDEN GetSuddenData(int nType)
	{
		for(int i = 0; i < m_ListSudden.Count ; i++)
		{
			SUDDEN ed = m_ListSudden [i];
			if(ed == null) {
				continue;
			}
			if(ed.n_TYPE != nType) {
				continue;
			}
			return ed;
		}
		return null;
	}
	#endregion

	/// <summary>
	/// Switchs the scene next.
	/// 次のシーン（戦場）へ行く
	/// </summary>
	public void SwitchSceneNext()
	{
		// While SwitchScene is true, further calls do nothing, so one transition advances the
		// scene index once and loads the battle scene once. Nothing in this method clears the
		// flag.
		if (SwitchScene == false) {
			SwitchScene = true;
			CurrentStageSceneListIndex++;
			Singleton<UIManager>.Instance.LoadScene("6Battle3DScene", true);
		}
	}

	/// <summary>
	/// Nexts the stage scene I.
	/// </summary>
	public int NextStageSceneID (int nAddIdx)
	{
		if(StageSceneList == null)
			return 0;
		if(StageSceneList.Count <= 0)
			return 0;

		int nSceneIdx = CurrentStageSceneListIndex + nAddIdx;
		if(nSceneIdx >= StageSceneList.Count)
			return 0;
		if(nSceneIdx < 0)
			return 0;

		return StageSceneList[nSceneIdx];
	}

	//SceneIDが0番や、０の時はReturn Null
	public DivinaMProtocol.Common.SceneDisplayPack GetScenePack(int nSceneID)
	{
		if (dicSceneTreasure == null)
			return null;

		if (dicSceneTreasure.Count <= 0)
			return null;

		if (nSceneID <= 0)
			return null;

		string strSceneID = nSceneID.ToString();
		if (string.IsNullOrEmpty (strSceneID))
			return null;

		bool bContain = dicSceneTreasure.ContainsKey (strSceneID);
		if (!bContain)
			return null;
		
		return (dicSceneTreasure [strSceneID]);
	}
	
	public void ReturnToMain(GameObject obj = null)
	{
        // Unloads unused assets and sets the time scale back to 1 before loading, so a speed-up
        // left over from battle does not carry into the main scene.
        Resources.UnloadUnusedAssets();
		Time.timeScale = 1.0f;
		
		BattleType battleType = ModuleBase<BattleModule>.Instance.GetBattleType ();
		switch(battleType)
		{
		// In Normal mode, a cleared world, or a normal scene whose world is normal-cleared, moves
		// on to the next unvisited world's map. A normal-cleared area moves on to the next
		// unvisited area. A cleared scene updates the last scene to the next available one. All
		// other cases open the scene list.
		case BattleType.Normal:
			ModuleBase<WorldModule>.Instance.IsCheckCapacity = true;
			if (ModuleBase<WorldModule>.Instance.LastWorld == null)
				DNMTools.LoadLevel ("4Main", UIName.Map, null, true);
			else if (ModuleBase<WorldModule>.Instance.LastWorld.IsClear || (ModuleBase<WorldModule>.Instance.LastScene.SceneType == StageType.Normal && ModuleBase<WorldModule>.Instance.IsNormalClearInLastWorld())) 
			{
				WorldItem nextWorld = ModuleBase<WorldModule>.Instance.FindWorldByID (ModuleBase<WorldModule>.Instance.LastWorld.DataRef.n_NEXT_ID);
				if(nextWorld != null && !nextWorld.IsVisited)
				{
					ModuleBase<WorldModule>.Instance.UpdateLastArea(nextWorld.FindLastAvaiable());
					ModuleBase<WorldModule>.Instance.LastPlayerLocation = LocationType.World;
					DNMTools.LoadLevel ("4Main", UIName.Map, null, true);
				}
				else
				{
					DNMTools.LoadLevel ("4Main", UIName.SceneList, null, true);
				}
			}								
			else 
			{
				AreaItem cArea = ModuleBase<WorldModule>.Instance.LastArea;
				if (cArea != null && cArea.IsNormalClear) 
				{
					AreaItem nextArea = ModuleBase<WorldModule>.Instance.LastWorld.FindLastAvaiable();
					if(nextArea != null && !nextArea.IsVisited)
					{
						ModuleBase<WorldModule>.Instance.UpdateLastArea(nextArea);
						ModuleBase<WorldModule>.Instance.LastPlayerLocation = LocationType.Area;
						DNMTools.LoadLevel ("4Main", UIName.Map, null, true);
					}
					else
					{
						DNMTools.LoadLevel ("4Main", UIName.SceneList, null, true);
					}
				} 
				else 
				{
					SceneItem cScene = ModuleBase<WorldModule>.Instance.LastScene;
					if (cScene != null && cScene.IsClear) 
					{
						SceneItem nextScene = cArea.FindLastAvaiable();
						if(nextScene != null && !nextScene.IsVisited)
						{
							ModuleBase<WorldModule>.Instance.UpdateLastScene(nextScene);
							DNMTools.LoadLevel ("4Main", UIName.SceneList, null, true);
						}
						else
						{
							DNMTools.LoadLevel ("4Main", UIName.SceneList, null, true);
						}
					}
					else
					{
						DNMTools.LoadLevel ("4Main", UIName.SceneList, null, true);
					}
				}
			}
			break;
		case BattleType.ASSIST:
			if (ModuleBase<AssistModule>.Instance.AssistBattleList == null || ModuleBase<AssistModule>.Instance.AssistBattleList.Count == 0)
				DNMTools.LoadLevel ("4Main", UIName.Main, null, true);
			else
				DNMTools.LoadLevel ("4Main", UIName.AssistBattle_Main, null, true);
			break;
		case BattleType.Living:
            DNMTools.LoadLevel ("4Main", UIName.SurvivalStage, null, true);
			break;
		case BattleType.PVP:
			//unique update
			DNMTools.LoadLevel ("4Main", UIName.PVP_MainPage, null, true);
			break;
		case BattleType.Activity:
			ModuleBase<WorldModule>.Instance.IsCheckCapacity = true;
			DNMTools.LoadLevel ("4Main", UIName.Activity, null, true);
			break;
		}

	}

	/// <summary>
	/// Adds the battle drama I.
	/// </summary>
	/// <param name="nDramaID">N drama I.</param>
	public void AddBattleDramaID (int nDramaID)
	{
		if (battleDramaIDList == null)
			battleDramaIDList = new List<int> ();

		battleDramaIDList.Add (nDramaID);
	}

	/// <summary>
	/// Returns how many units of an item are new since SaveOldExpAndGold. That is 0 for
	/// non-positive input or no increase, the full current count for an item that was not in the
	/// snapshot, and the full count when there is no snapshot at all.
	/// </summary>
	private int GetAddNumberByItemID(long uniqueID, int nowNumber)
	{
		int addNumber = 0;
		if (uniqueID <= 0 || nowNumber <= 0)
			return addNumber;
		
		if (dicBackpackItemNumber == null || dicBackpackItemNumber.Count <= 0)
			return nowNumber;
		
		int preExistNumber = 0;
		if (dicBackpackItemNumber.TryGetValue (uniqueID, out preExistNumber)) {
			if (nowNumber <= preExistNumber)
				return 0;
			
			addNumber = nowNumber - preExistNumber;
		} else {
			addNumber = nowNumber;
		}		

		return addNumber;
	}


	/// <summary>
	/// Only CMob entries are reset. Other creatures in the pool keep their drop counters.
	/// </summary>
	private void ClearMobDropData()
	{
		if(m_SceneMobPool == null || m_SceneMobPool.Count <= 0)
			return;
		
		foreach(KeyValuePair<long, CCreature> kvp in m_SceneMobPool)
		{
			CMob mob = kvp.Value as CMob;
			if(mob == null)
				continue;

			mob.m_DropAttr.m_nDropItemNumber = 0;
			mob.m_DropAttr.m_nDropCardNumber = 0;
			mob.m_DropAttr.m_nDropFragmentNumber = 0;
		}

	}

	/// <summary>
	/// Saves the current events' IDs, after ConstDataUtil.HalfToFull, so the next stage pack
	/// without events can restore them. When no events are loaded it returns at once and leaves any
	/// earlier temp list unchanged.
	/// </summary>
	public void SaveEventIDToTempList()
	{
		if (m_ListSudden == null || m_ListSudden.Count <= 0)
			return;

		if (m_ListTempEventID != null && m_ListTempEventID.Count != 0)
		    m_ListTempEventID.Clear ();

		if (m_ListTempEventID == null) {
			m_ListTempEventID = new List<int> ();
		}

		foreach (SUDDEN sudden in m_ListSudden) {
			if (sudden == null)
				continue;
			int nFullID = ConstDataUtil.HalfToFull (sudden.n_ID, 23);
			m_ListTempEventID.Add (nFullID);
		}
	}

	public void DoSaveBattleSetting()
	{
		// Settings are stored under keys that end with the player's invite code, so each player on
		// a device has separate values. Nothing is saved until the AI module's m_ListInitCre
		// exists.
		if(Singleton<DnmAIModule>.Instance.m_ListInitCre == null)
			return;;

		string szurlFullAutoFlag = "FullAutoAI=" + ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode;
		int nSaveFullAuto = (Singleton<BattleUIController>.Instance.m_bFullAuto == true) ? 1 : 0;
		PlayerPrefs.SetInt (szurlFullAutoFlag, nSaveFullAuto);		
		
		string szurlFastMultiple = "FastMultiple=" + ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode;
		PlayerPrefs.SetInt (szurlFastMultiple, Singleton<BattleUIController>.Instance.FastMultiple);		
	}
	
	public void DoLoadBattleSetting()
	{
		if(Singleton<DnmAIModule>.Instance.m_ListInitCre == null)
			return;;

		#region AIオートフラグロード
		string szurlFullAutoFlag = "FullAutoAI=" + ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode;
		int nOldFullAuto = (Singleton<BattleUIController>.Instance.m_bFullAuto == true) ? 1 : 0;
		// The current UI values are passed as PlayerPrefs defaults, so a key that was never saved
		// leaves the setting unchanged. The HP-label key is shared by all players.
		int nNewFullAuto = PlayerPrefs.GetInt(szurlFullAutoFlag, nOldFullAuto);
		Singleton<BattleUIController>.Instance.m_bFullAuto = (nNewFullAuto > 0 ? true : false);
		#endregion

		#region 倍速状態取得		
		string szurlFastMultiple = "FastMultiple=" + ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InviteCode;
		int nOldFastMultiple = Singleton<BattleUIController>.Instance.FastMultiple;
		int nNewFastMultiple = PlayerPrefs.GetInt (szurlFastMultiple, nOldFastMultiple);
		Singleton<BattleUIController>.Instance.FastMultiple = nNewFastMultiple;
		#endregion
		
		#region ラベルじけフラグ
		int nOldLabelFlag 	= (ModuleBase<SaveDataMgr>.Instance.m_bShowLabelHP == true) ? 1 : 0;
		int nNewLabelFlag	= PlayerPrefs.GetInt("SetShowHP", nOldLabelFlag);
		ModuleBase<SaveDataMgr>.Instance.m_bShowLabelHP = (nNewLabelFlag > 0 ? true : false);
		#endregion
	}

	/// <summary>
	/// The percentage applies to the stage's n_MONEY, so EnterBattleStage must have run first.
	/// Example: 20 with a stageMoney of 1500 gives 300, and the cast truncates fractions. Zero or
	/// negative values set the bonus to 0.
	/// </summary>
	public void SetTimeEventBonusMoney(int nValue)
	{
		if(nValue <= 0)
		{
			TimeBonusMoney = 0;
			return;
		}
		float nRate = nValue / 100.0f;
		TimeBonusMoney = (int) (stageMoney * nRate);
	}
	#endregion
	
	#region 変数
	#region private
    //戦闘所持金
    private int stageMoney;
	private bool isTest;

	//backpack number
	private Dictionary<long, int> dicBackpackItemNumber;
	private List<int> battleDramaIDList;
	#endregion
	#endregion
}

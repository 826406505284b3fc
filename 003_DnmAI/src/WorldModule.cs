/*
 * Builds the location tree of worlds, areas, scenes and stages from constant tables at Startup,
 * and keeps a flat lookup map for each level. Startup builds the maps in order, each from the one
 * before, and refreshes every world's state from player level and progress. It then restores the
 * last world, area and scene, mirroring each later change into PlayerLocalData. PlayerDataModule
 * change events rerun the state update only when level or either progress value differs. Played
 * counts come from DailyStageRecordRes, are reset in PassDay, and are raised locally by DoBattle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Battle;
using Galnevia.Common;


public class WorldModule : ModuleBase<WorldModule>
{
	/// <summary>
	/// Table ids passed to ConstDataUtil.DataReader.GetTable; the map and stage ids are read in
	/// CreateWorldMap and CreateStageMap.
	/// </summary>
	public const int TABLE_ID_MAP = 11;
	public const int TABLE_ID_AREA = 10;
	public const int TABLE_ID_SCENEARIO = 22;
	public const int TABLE_ID_STAGE = 9;

    /// <summary>
    /// Flat id lookups filled once in Startup; every Find method except FindAreaByID needs Startup
    /// to have run.
    /// </summary>
    private Dictionary<int, WorldItem> worldMap;

    private Dictionary<int, StageItem> stageMap;

    private Dictionary<int, AreaItem> areaMap;

    private Dictionary<int, SceneItem> sceneMap;

    /// <summary>
    /// Current world, area and scene; the Update methods keep them consistent, with area and scene
    /// null when only a world is chosen.
    /// </summary>
    private SceneItem lastScene;

    private WorldItem lastWorld;

    private AreaItem lastArea;

    /// <summary>
    /// Result of GetAreaProgress, recomputed by every UpdateAllState call.
    /// </summary>
    private int areaProgress;

    /// <summary>
    /// Raised after a daily stage record response has been applied, even when it carried no
    /// records.
    /// </summary>
    public System.Action eventDailyRecoardUpdated;

    /// <summary>
    /// Values last passed to UpdateAllState by PlayerDataChangedHandler. Startup does not set them,
    /// so they start at 0 and the first change event with a nonzero value recomputes.
    /// </summary>
    private int playerLevel;
    private int progress;
    private int eliteProgress;

    private LocationType lastPlayerLocation;
    public LocationType LastPlayerLocation
    {
        get { return lastPlayerLocation; }
        set { lastPlayerLocation = value; }
    }

    public bool IsCheckCapacity = false;

    public Dictionary<int, WorldItem> WorldMap
    {
        get
        {
            return worldMap;
        }
    }

    public WorldItem LastWorld
    {
        get { return lastWorld; }
    }

    public SceneItem LastScene
    {
        get { return lastScene; }
    }

    public AreaItem LastArea
    {
        get { return lastArea; }
    }

    public int AreaProgress
    {
        get { return areaProgress; }
    }
    
    public static DateTime ConvertActivityDate(int val)
    {
        // Reads val as decimal digits YYYYMMDDHH: year = val / 1000000, month and day come from
        // the next two digit pairs, and hour from the last two. An int is at most 2147483647, so
        // the year can't exceed 2147; out-of-range parts make the DateTime constructor throw.
        int year = val / 1000000;
        int month = val / 10000 % 100;
        int date = val / 100 % 100;
        int hour = val % 100;

        return new DateTime(year, month, date, hour, 0, 0);
    }

    public static List<DayOfWeek> ListDayOfWeekByFlag(int val)
    {
        // Bit 0 is Monday through bit 6 Sunday, and higher bits are ignored. Example: val = 5
        // (binary 101) gives Monday and Wednesday, and val = 0 gives an empty list.
        List<DayOfWeek> list = new List<DayOfWeek>();

        if ((val & 1) == 1)
        {
            list.Add(DayOfWeek.Monday);
        }

        if ((val >> 1 & 1) == 1)
        {
            list.Add(DayOfWeek.Tuesday);
        }

        if ((val >> 2 & 1) == 1)
        {
            list.Add(DayOfWeek.Wednesday);
        }

        if ((val >> 3 & 1) == 1)
        {
            list.Add(DayOfWeek.Thursday);
        }

        if ((val >> 4 & 1) == 1)
        {
            list.Add(DayOfWeek.Friday);
        }

        if ((val >> 5 & 1) == 1)
        {
            list.Add(DayOfWeek.Saturday);
        }

        if ((val >> 6 & 1) == 1)
        {
            list.Add(DayOfWeek.Sunday);
        }

        return list;
    }

    public override void UpdateSyncData(GameServerRes res)
    {
    }

    public override void Initialize()
    {
		this.RegisterCommandHandler<DivinaMProtocol.Battle.DailyStageRecordReq>(DailyStageRecordHandler);
		this.RegisterCommandHandler<DivinaMProtocol.Battle.BattleEndReq>(BattleEndHandler);
    }

    public override void Startup()
	{
        // Each map is built from the one before it, so this order is required.
        worldMap = CreateWorldMap();
        areaMap = CreateAreaMap(this.worldMap);
        sceneMap = CeateSceneMap(this.areaMap);
        stageMap = CreateStageMap(this.sceneMap);

        ModuleBase<PlayerDataModule>.Instance.OnPlayerDataChanged += PlayerDataChangedHandler;

        DivinaMProtocol.Common.PlayerInfo playerInfo = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;
        // State must be current before the loop below, which marks every stage visited unless it
        // is locked; areas then copy IsVisited into IsCreated.
        UpdateAllState(ModuleBase<PlayerDataModule>.Instance.Level, playerInfo.Progress, playerInfo.ProgressElite);

        foreach (var i in stageMap)
        {
            i.Value.IsVisited = i.Value.State != StageState.Lock;
        }

        foreach (var i in areaMap)
        {
            i.Value.IsCreated = i.Value.IsVisited;
        }

        PlayerLocalData localData = ModuleBase<PlayerDataModule>.Instance.LocalData;

        // Restore order: the saved scene, else the saved world, else the scene of the stage whose
        // id equals the current progress, else the first available world. A saved area without a
        // saved scene falls into the world branch.
        if (localData.LastWorldID > 0)
        {
            if (localData.LastSceneID > 0)
            {
                UpdateLastScene(FindSceneByID(localData.LastSceneID));
            }
            else
            {
                UpdateLastWorld(FindWorldByID(localData.LastWorldID));
            }
        }
        else
        {
            StageItem progressStage = FindStageByID(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Progress);

            if (progressStage != null)
            {
                UpdateLastScene(FindSceneByID(progressStage.SceneID));
            }
            else
            {
                UpdateLastWorld(FindFirstAvaiableWorld());
            }
        }
    }

    /// <summary>
    /// Follows worldMap's enumeration order and returns null when no world is available, which
    /// UpdateLastWorld ignores.
    /// </summary>
    public WorldItem FindFirstAvaiableWorld()
    {
        //把第一個Available world返回
        foreach (var item in worldMap)
        {
            if (item.Value.IsAvaiable)
            {
                return item.Value;
            }
        }
        return null;
    }

    public void UpdateLastWorld(WorldItem item)
    {
        // Selecting the current world again returns here and keeps lastArea and lastScene;
        // UpdateLastArea relies on this when it re-selects the same world.
        if (object.ReferenceEquals(item , lastWorld))
        {
            return;
        }

        // Only worlds in worldMap are accepted; a null or unknown item leaves everything
        // unchanged.
        if ( item == null || !this.worldMap.ContainsKey(item.LocationID))
        {
            return;
        }

        // Choosing a new world clears the area and scene, both in memory and in the saved ids.
        lastWorld = item;
        lastArea = null;
        lastScene = null;


        ModuleBase<PlayerDataModule>.Instance.LocalData.LastWorldID = lastWorld.LocationID;
        ModuleBase<PlayerDataModule>.Instance.LocalData.LastAreaID = 0;
        ModuleBase<PlayerDataModule>.Instance.LocalData.LastSceneID = 0;

    }

    /// <summary>
    /// Selects the area's world first, which clears area and scene only if the world changed, then
    /// sets the area and clears the scene. If the area's world is not found, the first available
    /// world is selected instead.
    /// </summary>
    public void UpdateLastArea(AreaItem item)
    {
        if (item == null || !this.areaMap.ContainsKey(item.LocationID))
        {
            return;
        }

        WorldItem worldItem = FindWorldByID(item.WorldID);

        if (worldItem != null)
        {
            UpdateLastWorld(worldItem);
            lastArea = item;
            lastScene = null;
            ModuleBase<PlayerDataModule>.Instance.LocalData.LastAreaID = lastArea.LocationID;
            ModuleBase<PlayerDataModule>.Instance.LocalData.LastSceneID = 0;
        }
        else 
        {
            UpdateLastWorld(FindFirstAvaiableWorld());
        }
    }

    public void UpdateLastScene(SceneItem item)
    {
        if (object.ReferenceEquals(lastScene, item))
        {
            return;
        }

        if (item == null || !this.sceneMap.ContainsKey(item.LocationID))
        {
            return;
        }

        // Goes through UpdateLastArea so the world and area match the scene; the scene id is saved
        // after that call has set it to 0.
        AreaItem areaItem = FindAreaByID(item.AreaID);

        if (areaItem != null)
        {
            UpdateLastArea(areaItem);
            lastScene = item;
            ModuleBase<PlayerDataModule>.Instance.LocalData.LastSceneID = lastScene.LocationID;
        }
        else 
        {
            UpdateLastWorld(FindFirstAvaiableWorld());
        }


    }

    public List<WorldItem> ListAvaiableWorlds()
    {
        List<WorldItem> list = new List<WorldItem>();
        foreach (WorldItem world in worldMap.Values)
        {
            if (world.IsAvaiable)
            {
                list.Add(world);
            }
        }
        return list;
    }

    void PlayerDataChangedHandler()
    {
        DivinaMProtocol.Common.PlayerInfo playerInfo = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData;

        // Nothing is recomputed when level and both progress values match the cached ones.
        if (this.playerLevel != ModuleBase<PlayerDataModule>.Instance.Level
            || this.progress != playerInfo.Progress
            || this.eliteProgress != playerInfo.ProgressElite)
        {
            this.playerLevel = ModuleBase<PlayerDataModule>.Instance.Level;
            this.progress = playerInfo.Progress;
            this.eliteProgress = playerInfo.ProgressElite;

            UpdateAllState(this.playerLevel, this.progress, this.eliteProgress);
        }

    }

    public void MakeStageIsVisited(int stageID)
    {
        StageItem item = FindStageByID(stageID);
        if (item == null)
        {
            return;
        }
        item.IsVisited = true;
    }

    /// <summary>
    /// Every world recomputes its own state from these values before the area progress is
    /// recalculated from the new clear flags.
    /// </summary>
    void UpdateAllState(int playerLevel, int progress, int progressElite)
    {
        foreach (var item in worldMap)
        {
            item.Value.UpdateState(playerLevel, progress, progressElite);
        }

        areaProgress = GetAreaProgress();
    }

    /// <summary>找出最新進度地區, 也用來判斷是否開啟新的地圖</summary>
    int GetAreaProgress()
    {
        // Walks available worlds from last to first and each world's areas from last to first. It
        // remembers the last uncleared area seen and stops at the first cleared one. Example: area
        // 1 is clear, areas 2 and 3 are not; the scan visits 3, then 2, then finds 1 clear, so 2
        // is returned. If no area is clear, the first area's id results; if the newest area is
        // clear, the initial 1 is returned.
        List<WorldItem> availableWorlds = ListAvaiableWorlds();
        availableWorlds.Reverse();

        int areaProgress = 1;

        foreach (WorldItem world in availableWorlds)
        {
            int cntAreaInWorld = world.LocationList.Count;
            for (int i = cntAreaInWorld - 1; i >= 0; --i)
            {
                if (world.LocationList[i].IsClear == true)
                    return areaProgress;

                areaProgress = world.LocationList[i].LocationID;
            }
        }

        return areaProgress;
    }

    private Dictionary<int, WorldItem> CreateWorldMap()
    {
        Dictionary<int, WorldItem> map = new Dictionary<int, WorldItem>();
        // Any exception while reading or adding, including a duplicate map id, is logged, and the
        // worlds built so far are kept.
        try
        {
            List<MAP> list = ConstDataUtil.DataReader.GetTable(TABLE_ID_MAP).ListRows<MAP>();
            if (list != null)
            {
                foreach (MAP data in list)
                {
                    WorldItem item = WorldItem.Create(data);
                    map.Add(item.LocationID, item);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return map;
    }

    private Dictionary<int, AreaItem> CreateAreaMap(Dictionary<int,WorldItem>  worldMap)
    {
        Dictionary<int, AreaItem> map = new Dictionary<int, AreaItem>();

        foreach (var world in worldMap)
        {
            foreach(var area in world.Value.LocationList)
            {
                // Add throws if two worlds list the same area id.
                map.Add(area.LocationID, area);
            }
        }

        return map;
    }

    private Dictionary<int, SceneItem> CeateSceneMap(Dictionary<int,AreaItem> areaMap)
    {
        var ret = new Dictionary<int, SceneItem>();
        foreach (var area in areaMap)
        {
            foreach (var scene in area.Value.LocationList)
            {
                // A scene id shared by several areas keeps the first area's scene.
                if (!ret.ContainsKey(scene.LocationID))
                {
                    ret.Add(scene.LocationID , scene);
                }

            }
        }

        return ret;
    }

    private Dictionary<int, StageItem> CreateStageMap(Dictionary<int, SceneItem> sceneMap)
    {
        Dictionary<int, StageItem> map = new Dictionary<int, StageItem>();

        foreach (var scene in sceneMap)
        {
            foreach (var stage in scene.Value.LocationList)
            {
                map.Add(stage.LocationID, stage);
            }

        }

        // 這裡應該要加入後台沒有維護但前端有定義的關卡.
      
        List<STAGE> tabStage_List = ConstDataUtil.DataReader.GetTable(TABLE_ID_STAGE).ListRows<STAGE>();

        // Stage rows not reached through any scene are added with -1 as the scene id, so lookups
        // by stage id still find them.
        foreach (var stage in tabStage_List)
        {
            if( map.ContainsKey(stage.n_ID) )
            {
                continue;
            }


            StageItem item = StageItem.Create(stage.n_ID , -1);

            map.Add(item.LocationID, item);
        }

        return map;
    }

	public override void PassDay()
	{
        // Daily reset: local counts go to zero, then a DailyStageRecordReq is added through
        // GameServerService with the flag set to true.
        foreach (StageItem stageItem in stageMap.Values)
        {
            stageItem.UpdatePlayedCount(0);
        }

		//reset temporary command
		Singleton<GameServerService>.Instance.AddTemparoryCommand(new DivinaMProtocol.Battle.DailyStageRecordReq(), true);
	}

	void DailyStageRecordHandler(object data)
	{
		DivinaMProtocol.Battle.DailyStageRecordRes responce = (DivinaMProtocol.Battle.DailyStageRecordRes)data;

		if (responce.dicStageRecord != null)
		{
			foreach (var i in responce.dicStageRecord)
			{
				// Record keys are converted with Convert.ToInt32, and ids not found in stageMap
				// are skipped.
				StageItem item = FindStageByID(System.Convert.ToInt32(i.Key));

				if (item != null)
				{
					item.UpdatePlayedCount(i.Value);
				}
			}
		}

        if( eventDailyRecoardUpdated != null )
        {
            eventDailyRecoardUpdated();
        }
	}

	void BattleEndHandler(object data)
	{
		DivinaMProtocol.Battle.BattleEndRes responce = data as DivinaMProtocol.Battle.BattleEndRes;

		// Only a success_RemoveReward result reaches the assist update; any other result, or data
		// that is not a BattleEndRes, is ignored.
		if (responce == null || responce.iResultValue != DivinaMProtocol.Response_Result.success_RemoveReward)
		{
			return;
		}

		StageItem item = FindStageByID((int)responce.m_iStageID);

		ModuleBase<AssistModule>.Instance.TriggeredAssistBattle = responce.m_AssistBattle;
	}

	public StageItem FindStageByID(int stageID)
	{
		// The lookup key is the ConstDataUtil.FullToHalf form of the id, not the raw value; the
		// other Find methods use their id as given.
		stageID = ConstDataUtil.FullToHalf(stageID);


        if (!stageMap.ContainsKey(stageID))
        {
            return null;
        }

        return stageMap[stageID];
    }

    public AreaItem FindAreaByID(int areaID)
    {
        if (areaMap == null || !this.areaMap.ContainsKey(areaID))
        {
            return null;
        }
        return areaMap[areaID];
    }

    public SceneItem FindSceneByID(int sceneID)
    {
        if (!this.sceneMap.ContainsKey(sceneID))
        {
            return null;
        }
        return sceneMap[sceneID];
    }

    public WorldItem FindWorldByID(int worldID)
    {
        if (!this.worldMap.ContainsKey(worldID))
        {
            return null;
        }
        return worldMap[worldID];
    }

    //條件：剩餘可打次數大於0
    public bool IsOverBattleTimes(STAGE stage)
    {
        // A limit of 0 means no daily limit. Example: a limit of 3 with PlayedCount 3 gives true,
        // and with 2 gives false. A stage missing from stageMap counts as not over.
        int nTimes = stage.n_DAY_TIME;
        if ( nTimes == 0)
            return false;

        int nStageID = stage.n_ID;

        // 在找出關卡
        StageItem nStageItem = FindStageByID(nStageID);
        if (nStageItem == null)
            return false;

        // 關卡場次
        int nStagePlayedCount = nStageItem.PlayedCount;

        // 判斷條件
        if (nStagePlayedCount >= nTimes)
        {
            Debug.Log("over times");
            return true;
        }

        return false;
    }

    public void DoBattle(STAGE stage)
    {
        // Only stages with a daily limit are counted, matching the check in IsOverBattleTimes.
        if (stage != null && stage.n_DAY_TIME != 0)
        {
            // 關卡進度增加
            StageItem stageitem = FindStageByID(stage.n_ID);
            if (stageitem != null)
            {
                stageitem.UpdatePlayedCount(stageitem.PlayedCount + 1);
            }
        }
    }

    /// <summary>
    /// 根據世界資料取得該世界所在第一個關卡
    /// </summary>
    public int GetFirstStageIDByWorldID(int nWorldID)
    {
        // Returns 0 for a non-positive or unknown world id, or when the first area, scene or stage
        // is null; otherwise it follows the first child at each level.
        if (nWorldID <= 0)
            return 0;

        WorldItem nWorldData;
        if (!this.worldMap.TryGetValue(nWorldID, out nWorldData))
        {
            return 0;
        }

        AreaItem nAreaData = nWorldData.LocationList[0];
        if (nAreaData == null)
        {
            return 0;
        }

        SceneItem nSceneData = nAreaData.LocationList[0];
        if (nSceneData == null)
        {
            return 0;
        }

        StageItem nStageData = nSceneData.LocationList[0];
        if (nStageData == null)
        {
            return 0;
        }

        return nStageData.LocationID;
    }

    /// <summary>
    /// 根據關卡資料取得該關卡所在世界（前提：關卡需已解鎖）
    /// </summary>
    public int GetWorldIDByStageID(int nStageID)
    {
        // Walks stage to scene to area; a stage added with scene id -1 yields 0 unless some scene
        // has that id.
        if (nStageID <= 0)
            return 0;

        StageItem nStageData;
        if (!this.stageMap.TryGetValue(nStageID, out nStageData))
        {
            return 0;
        }

        SceneItem nSceneData;
        if (!this.sceneMap.TryGetValue(nStageData.SceneID, out nSceneData))
        {
            return 0;
        }

        AreaItem nAreaData;
        if (!this.areaMap.TryGetValue(nSceneData.AreaID, out nAreaData))
        {
            return 0;
        }

        return nAreaData.WorldID;
    }

    /// <summary>
    /// 判斷最新世界中的地區是否全部完成一般關卡
    /// </summary>
    /// <returns></returns>
    public bool IsNormalClearInLastWorld()
    {
        // True when no area of lastWorld has IsNormalClear false, so a world without areas counts
        // as cleared; lastWorld must be set.
        bool bClearAll = true;

        foreach (KeyValuePair<int, AreaItem> pair in this.areaMap)
        {
            if (this.lastWorld.LocationID == pair.Value.WorldID && pair.Value.IsNormalClear == false)
            {
                bClearAll = false;
                break;
            }
        }

        return bClearAll;
    }
}

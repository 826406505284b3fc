/*
 * Models one chapter of the world map from an AREA data row whose scenario ID string lists its
 * scenes. Create looks the row up and builds a SceneItem for each semicolon-separated ID, warning
 * about and skipping IDs that give no scene. It then hands the list to UpdateLocations, which
 * stores it in the base container and splits it into normal and elite lists by scene type.
 * UpdateState must follow to set the base clear and available flags and to set isNormalClear from
 * the normal scenes alone. IsAvaiable also looks up the prerequisite area named by the row's
 * condition ID through WorldModule and requires that area to be normally cleared.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 章節
/// </summary>
public class AreaItem : LocationContainer<SceneItem>
{
    private AREA dataRef;

    private UnityEngine.Vector2 position;
    private List<SceneItem> normalSceneList;
    private List<SceneItem> eliteSceneList;

    /// <summary>
    /// Covers normal scenes only, so elite scenes never affect it; set by UpdateState.
    /// </summary>
    private bool isNormalClear;  //除了Special, 全破時設true
    private bool isCreated;
    private int worldID;

    public AreaItem(AREA data, int worldID)
    {
        dataRef = data;
        this.worldID = worldID;
        // The position is parsed from s_WORD_XY as "x,y", so "12,34" gives (12,34); an empty
        // string or one without a comma leaves it at (0,0), fields after the second are ignored,
        // and a non-numeric part makes Convert.ToInt32 throw.
        if (!string.IsNullOrEmpty(data.s_WORD_XY))
        {
            string[] pStr = data.s_WORD_XY.Split(',');
            if (pStr.Length >= 2)
            {
                position = new UnityEngine.Vector2(Convert.ToInt32(pStr[0]), Convert.ToInt32(pStr[1]));
            }
        }
    }

    public override int LocationID
    {
        get
        {
            return dataRef.n_ID;
        }
    }

    public int WorldID
    {
        get
        {
            return worldID;
        }
    }

    public bool IsNormalClear
    {
        get { return isNormalClear; }
    }

    public override bool IsAvaiable
    {
        get
        {
            // The base flag from UpdateState must hold first. A condition ID of 0 means there is
            // no prerequisite; otherwise the named area must exist and be normally cleared, so
            // with n_CONDITION_ID 5 this turns true only once every normal scene of area 5 is
            // clear, and an unknown ID gives false.
            if (isAvaiable == false)
            {
                return false;
            }

            if (dataRef.n_CONDITION_ID == 0)
            {
                return true;
            }

            AreaItem prevArea = ModuleBase<WorldModule>.Instance.FindAreaByID(dataRef.n_CONDITION_ID);
            if (prevArea != null)
            {
                return prevArea.IsNormalClear;
            }

            return false;
        }
    }

    public override bool IsVisited
    {
        get
        {
            // Only normal scenes count here, so a visited elite scene does not make the area
            // visited; before UpdateLocations the list is null and the answer is false.
            if (normalSceneList == null)
            {
                return false;
            }
            foreach (var item in normalSceneList)
            {
                if (item.IsVisited)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public override bool IsNew
    {
        get
        {
            // Reads the base field directly, so the prerequisite-area check made in IsAvaiable
            // does not apply to this flag.
            return isAvaiable && !isNormalClear;
        }
    }

    public UnityEngine.Vector2 Position
    {
        get { return position; }
    }

    public AREA DataRef
    {
        get { return dataRef; }
    }

    public List<SceneItem> NormalSceneList
    {
        get
        {
            return normalSceneList;
        }
    }

    public List<SceneItem> EliteSceneList
    {
        get
        {
            return eliteSceneList;
        }
    }

    public bool IsCreated
    {
        get { return isCreated; }
        set { isCreated = value; }
    }

    public override void UpdateLocations(List<SceneItem> locationList)
    {
        base.UpdateLocations(locationList);

        // Both lists are rebuilt on each call, and a scene whose type is neither Normal nor Elite
        // stays in the base LocationList but lands in neither list.
        normalSceneList = new List<SceneItem>();
        eliteSceneList = new List<SceneItem>();
        foreach (var item in locationList)
        {
            if (item.SceneType == StageType.Normal)
            {
                normalSceneList.Add(item);
            }
            else if (item.SceneType == StageType.Elite)
            {
                eliteSceneList.Add(item);
            }
        }
    }

    public override SceneItem FindLastAvaiable()
    {
        // Searches normal scenes only, from the end, so it returns the last available normal scene
        // in table order or null; normalSceneList exists only after UpdateLocations.
        int scenCount = normalSceneList.Count;
        for (int i = scenCount - 1; i >= 0; i--)
        {
            if (normalSceneList[i].IsAvaiable)
            {
                return normalSceneList[i];
            }
        }
        return null;
    }

    public override SceneItem FindLastClear()
    {
        // Same backward search as above, returning the last cleared normal scene or null.
        int scenCount = normalSceneList.Count;
        for (int i = scenCount - 1; i >= 0; i--)
        {
            if (normalSceneList[i].IsClear)
            {
                return normalSceneList[i];
            }
        }
        return null;
    }

    public override void UpdateState(int playerLevel, int progress, int progressElite)
    {
        // The base call updates every scene, and through them every stage, and sets isClear over
        // all scenes; isNormalClear is then recomputed over the normal scenes and stays true when
        // that list is null or empty.
        base.UpdateState(playerLevel, progress, progressElite);

        isNormalClear = true;
        if (normalSceneList != null)
        {
            foreach (SceneItem item in normalSceneList)
            {
                if (!item.IsClear)
                {
                    isNormalClear = false;
                    break;
                }
            }
        }
    }

    public static AreaItem Create(int id, int worldID)
    {
        // The ID is converted with HalfToFull before the table lookup, and a missing row gives
        // null instead of an exception.
        AREA data = ConstDataUtil.GetRowData<AREA>(ConstDataUtil.HalfToFull(id, 10));
        if (data == null)
        {
            return null;
        }

        return Create(data, worldID);
    }

    public static AreaItem Create(AREA data, int worldID)
    {
        // A non-numeric entry makes Convert.ToInt32 throw and aborts the whole area, while an ID
        // with no scene row is logged and left out; "101;102;999" with no row for 999 yields an
        // area with two scenes.
        string[] pStr = data.s_SCENARIO_ID.Split(';');

        List<SceneItem> sceneList = new List<SceneItem>(pStr.Length);
        foreach (string str in pStr)
        {
            SceneItem sceneItem = SceneItem.Create(Convert.ToInt32(str), data.n_ID);
            if (sceneItem != null)
            {
                sceneList.Add(sceneItem);
            }
            else
            {
                UnityEngine.Debug.LogWarning("無法建立章節，找不到id, id=" + str);
            }
        }

        // The constructor leaves the scene lists null and UpdateState is not called here, so the
        // caller must run UpdateState before the clear and available flags mean anything.
        AreaItem area = new AreaItem(data, worldID);
        area.UpdateLocations(sceneList);

        return area;
    }

}

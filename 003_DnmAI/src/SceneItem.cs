/*
 * Models one scene of an area from a SCENEARIO row whose stage ID string lists its stages. The
 * constructor casts the row's comic and type numbers to ComicType and StageType, and that type
 * decides whether AreaItem files the scene as normal or elite. Create builds a StageItem for each
 * semicolon-separated ID, warning about and skipping missing ones. UpdateState folds the stages'
 * states into the scene's clear and available flags.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 場景
/// </summary>
public class SceneItem : LocationContainer<StageItem>
{
    private SCENEARIO data;
    private ComicType comicType;    //漫畫影片播放時機
    private StageType sceneType;    //場景種類 (普通、精英)
    private int areaID;

    public SceneItem(SCENEARIO data, int areaID)
    {
        this.data = data;
        this.areaID = areaID;
        comicType = (ComicType)data.n_COMIC_TYPE;
        sceneType = (StageType)data.n_TYPE;
    }

    public override int LocationID
    {
        get
        {
            return data.n_ID;
        }
    }

    public int AreaID
    {
        get
        {
            return areaID;
        }
    }

    public SCENEARIO Data
    {
        get { return data; }
    }

    public string ComicPath
    {
        get
        {
            // Built from the row's comic name, so a name "op01" gives "Comic/op01.unity3d".
            return ("Comic/" + data.s_COMIC_NAME + ".unity3d");
        }
    }

    public ComicType SceneComicType
    {
        get
        {
            return comicType;
        }
    }

    public StageType SceneType
    {
        get
        {
            return sceneType;
        }
    }

    public int SsceneElementType
    {
        get
        {
            return data.n_ELEMENT_TYPE;
        }
    }

    /// <summary>
    /// Gives the same flags as the base version in a single pass, but without its null check, so
    /// the stage list must be set; an empty list ends clear but not available.
    /// </summary>
    public override void UpdateState(int playerLevel, int progress, int progressElite)
    {
        bool isClear = true;
        bool isAvaiable = false;

        foreach (var item in locationList)
        {
            item.UpdateState(playerLevel, progress, progressElite);
            if (!item.IsClear)
            {
                isClear = false;
            }
            if (item.IsAvaiable)
            {
                isAvaiable = true;
            }
        }

        this.isClear = isClear;
        this.isAvaiable = isAvaiable;
    }

    public static SceneItem Create(int id, int areaID)
    {
        // The ID goes through HalfToFull before the lookup; a missing row returns null, which
        // AreaItem.Create logs and skips.
        SCENEARIO data = ConstDataUtil.GetRowData<SCENEARIO>(ConstDataUtil.HalfToFull(id, 22));
        if (data == null)
        {
            return null;
        }

        return Create(data, areaID);
    }

    public static SceneItem Create(SCENEARIO data, int areaID)
    {
        // A non-numeric entry throws from Convert.ToInt32, while an ID with no row is logged and
        // left out, so a scene can hold fewer stages than its string lists. Each stage receives
        // this row's n_ID as its scene ID.
        string[] pStr = data.s_STAGE_ID.Split(';');
        List<StageItem> stageList = new List<StageItem>(pStr.Length);
        foreach (string str in pStr)
        {
            StageItem stage = StageItem.Create(Convert.ToInt32(str), data.n_ID);
            if (stage != null)
            {
                stageList.Add(stage);
            }
            else
            {
                UnityEngine.Debug.LogWarning("無法建立關卡，找不到id, id=" + str);
            }
        }

        SceneItem scene = new SceneItem(data, areaID);
        scene.UpdateLocations(stageList);

        return scene;
    }
}

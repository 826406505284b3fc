/*
 * Wraps a MAP row as a world whose children are the areas listed in its s_AREA_ID field. Create
 * builds each AreaItem with the map's id as its parent, then hands the list to the base container.
 */
using System;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Battle;
using Galnevia.Common;

public class WorldItem : LocationContainer<AreaItem>
{
    private MAP dataRef;

    public WorldItem(MAP data)
    {
        dataRef = data;
    }

    public override int LocationID
    {
        get { return dataRef.n_ID; }
    }

    public MAP DataRef
    {
        get { return dataRef; }
    }

    public static WorldItem Create(MAP data)
    {
        // Ids are separated by ';', so "3;4;7" gives three areas; a non-numeric piece, including
        // an empty one, makes Convert.ToInt32 throw.
        string[] areaIdStr = data.s_AREA_ID.Split(';');

        List<AreaItem> list = new List<AreaItem>(areaIdStr.Length);

        foreach (string str in areaIdStr)
        {
            //進度判斷
            AreaItem areaItem = AreaItem.Create(System.Convert.ToInt32(str), data.n_ID);

            if (areaItem != null)
            {
                list.Add(areaItem);    
            }
            else 
            {
                UnityEngine.Debug.LogWarning("無法建立區域，找不到id, id=" + str);
            }
        }

        WorldItem item = new WorldItem(data);

        item.UpdateLocations(list);
        return item;
    }
}

/*
 * Wraps a workshop recipe row with the item row of its first output. Create returns null if that
 * item is missing, so every created item has item data. Role reads the item's required role, and
 * ListMaterials collects the recipe's factor slots that are above zero.
 */
using UnityEngine;
using System.Collections.Generic;
using DivinaMProtocol;

/// <summary>
/// 工房item
/// </summary>
public class WorkshopItem {

    public WORKSHOP dataRef;
    public ITEM_DATA itemDataRef; //製造產出表格資料

    public WorkshopItem(WORKSHOP data)
    {
        dataRef = data;
    }

    public DivinaMProtocol.RoleType Role
    {
        get
        {
            int r =0;
           
            // Without item data the role is 0 cast to RoleType.
            if (itemDataRef != null)
                r = itemDataRef.n_CONDITION_ROLE;
            else
                r =0;
            return (RoleType)r;
        }
    }

    public static WorkshopItem Create(WORKSHOP data)
    {
        // The output ID is passed through ConstDataUtil.FullToHalf before the lookup.
        ITEM_DATA itemData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, ConstDataUtil.FullToHalf(data.n_ITEMID_1));
        if (itemData == null)
            return null;

        return new WorkshopItem(data) {
            itemDataRef = itemData
        };
       
    }

    public List<MaterialData> ListMaterials()
    {
        List<MaterialData> materials = new List<MaterialData>();
        WORKSHOP d = dataRef;
        // Slots with a factor of 0 or less are skipped, so factors in slots 1 and 3 give two
        // entries in slot order.
        if (d.n_FACTOR_1 > 0)
        {
            materials.Add(new MaterialData(d.n_FACTOR_1, d.n_AMOUNT_1));
        }
        if (d.n_FACTOR_2 > 0)
        {
            materials.Add(new MaterialData(d.n_FACTOR_2, d.n_AMOUNT_2));
        }
        if (d.n_FACTOR_3 > 0)
        {
            materials.Add(new MaterialData(d.n_FACTOR_3, d.n_AMOUNT_3));
        }
        if (d.n_FACTOR_4 > 0)
        {
            materials.Add(new MaterialData(d.n_FACTOR_4, d.n_AMOUNT_4));
        }
        if (d.n_FACTOR_5 > 0)
        {
            materials.Add(new MaterialData(d.n_FACTOR_5, d.n_AMOUNT_5));
        }
        return materials;
    }
    
}

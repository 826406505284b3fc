/*
 * An equipment detail panel for the workshop that redraws from a BaseItem and overrides Close with
 * an empty body.
 */
using UnityEngine;

public class WorkShopEquipmentPanel : EquipmentDetail<BaseItem>
{
    protected override void OnShow(object info)
    {
        refItem = info as BaseItem;
        this.UpdateInfo();
    }

    protected override void Close(GameObject go)
    {
    }
}

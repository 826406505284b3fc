/*
 * Equipment slot renderer that passes clicks upward as EquipmentItemClickHandler with its ItemType
 * and opens a detail popup on long press. The popup wraps the ITEM_DATA row in a one-stack
 * BackpackItem and picks the equipment or item detail view by IsEquipment.
 */
using DivinaMProtocol.Common;
using DivinaMProtocol;
using UnityEngine;

public class MountEquipmentRenderer : BaseItemRenderer<DivinaMProtocol.ItemType>
{
    public MountEquipmentRenderer()
    {
        UpwardFunctionName = "EquipmentItemClickHandler";
    }

    protected override void Awake()
    {
        base.Awake();
        iconItemIcon.Type = DNMIcon.IconType.ITEM;
        if (cachedGameObject != null)
        {
            cachedGameObject.AddComponent<LongPressDetector>(); 
        }
    }

    public virtual void OnLongPress()
    {
        PopDetailInfo(ItemID);
    }

    public void PopDetailInfo(int nItemID)
    {
        // IDs of zero or below open nothing, and neither do IDs with no ITEM_DATA row after
        // FullToHalf.
        if (nItemID <= 0) return;
        ItemInfo info = new ItemInfo();
        info.m_iItemID  = ConstDataUtil.FullToHalf(nItemID);
        info.m_iStack = 1; 
        ITEM_DATA item = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, info.m_iItemID);
        if (item == null) return;

        BackpackItem equipment = new BackpackItem(info, item);
        Singleton<UIManager>.Instance.Popup(equipment.IsEquipment() ? UIName.EquipmentDetail : UIName.ItemDetail, equipment, true, true, true);
    }
}

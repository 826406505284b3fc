/*
 * Detail popup for a BaseItem. OnShow makes it closeable, stores the item, gives the name a white
 * outline and calls UpdateInfo. Both the close button and Close route closing through UIManager.
 * An info object that is not a BaseItem makes the cast throw InvalidCastException.
 */
using UnityEngine;

public class SimpleEquipmentDetail : EquipmentDetail<BaseItem>
{
    protected override void Awake()
    {
        base.Awake();
        EventDelegate.Add(btnClose.onClick, btnCloseClickHandler);
    }

    protected override void OnShow(object info)
    {
        IsCloseable = true;
        refItem = (BaseItem)info;
        if (labelName != null)
        {
            labelName.effectStyle = UILabel.Effect.Outline;
            labelName.color = Color.white;
        }
        UpdateInfo();
    }

    private void btnCloseClickHandler()
    {
        Close(gameObject);
    }

    protected override void Close(GameObject go)
    {
        Singleton<UIManager>.Instance.Close(this);
    }
}

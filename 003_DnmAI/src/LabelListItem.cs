/*
 * Renders one RegionSetting row, showing its name and a status text looked up by numeric ID. On
 * click it passes its data up the hierarchy to any "SetRegion" receiver.
 */
using UnityEngine;

public class LabelListItem : AbstractItemRenderer
{
    public UILabel labelCommand;
    public UILabel labelServerStatus;

    protected override void Initialize()
    {
        Invalidate(false);
    }

    protected override void Redraw()
    {
        var data = Data as RegionSetting;
        if (data != null)
        {
            labelCommand.text = data.Name;
            // Status 1 and 2 each get their own UI text, and any other value, including 0, falls
            // through to the third text.
            if (data.Status == 1)
                labelServerStatus.text = string.Format(ConstDataUtil.GetUIText(929));
            else if (data.Status == 2)
                labelServerStatus.text = ConstDataUtil.GetUIText(302);
            else
                labelServerStatus.text = ConstDataUtil.GetUIText(930);
        }
        else
        {
            // Data that is null or not a RegionSetting clears both labels, so no text from earlier
            // data remains.
            labelCommand.text = string.Empty;
            labelServerStatus.text = string.Empty;
        }
    }

    protected override void Destroy()
    {

    }

    public void OnClick()
    {
        // DontRequireReceiver lets the click pass silently when no ancestor handles SetRegion.
        SendMessageUpwards("SetRegion", Data, SendMessageOptions.DontRequireReceiver);
    }
}

/*
 * Renders one command button row from a ButtonListParam: Redraw shows its text and icon, or clears
 * both when there is no param, and a click dispatches the param's command ID, not the param
 * itself, through the owning list.
 */
using UnityEngine;

public class ButtonListItem : AbstractItemRenderer
{
    public UIButton btnCommand;

    public UILabel labelCommand;

    public UITextureLoader iconLoader;

    protected ButtonListParam param;

    public override object Data
    {
        set
        {
            // Any data that is not a ButtonListParam becomes null here and is stored as null, so
            // the row draws empty.
            param = value as ButtonListParam;
            base.Data = param;
        }
    }

    protected override void Initialize()
    {
        EventDelegate.Add(btnCommand.onClick, OnClickButton);
        this.Invalidate(false);
    }


    protected override void Redraw()
    {
        if (param != null)
        {
            labelCommand.text = param.buttonText;
            if (iconLoader != null && !string.IsNullOrEmpty(param.iconName))
            {
                iconLoader.Load(AssetHelper.GetIconPath(param.iconName));
            }
        }
        else
        {
            labelCommand.text = string.Empty;
            if (iconLoader != null)
            {
                iconLoader.UnloadAndStop();
            }
        }
        
    }

    private void OnClickButton()
    {
        if (param != null)
        {
            listView.DispatchItemClick(param.iCommandID);
        }
    }

    protected override void Destroy()
    {

    }
}

/*
 * A page indicator item: a click makes its data the list's selected item, and Redraw shows
 * SelectedIconName or NormalIconName according to selected.
 */
using UnityEngine;

public class ImagePagePoint : AbstractItemRenderer
{

    public UISprite Image;

    public string NormalIconName;

    public string SelectedIconName;

    void OnClick()
    {
        listView.SelectedItem = data;
    }

    protected override void Initialize()
    {
    }

    protected override void Redraw()
    {
        if (selected)
        {
            Image.spriteName = SelectedIconName;
        }
        else
        {
            Image.spriteName = NormalIconName;
        }
    }
}

/*
 * Item renderer that loads a banner texture named by its string data; a null or empty name leaves
 * the loader as it was.
 */
using UnityEngine;

public class UIBannerImage : AbstractItemRenderer
{
    public UITextureLoader loader;

    protected override void Redraw()
    {
        string imageName = (string)data;
        if (!string.IsNullOrEmpty(imageName))
        {
            loader.Load(imageName);
        }
    }
}

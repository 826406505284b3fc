/*
 * Base renderer for an item slot that holds a generic Type tag and an item ID, calling Invalidate
 * whenever either one is set. Redraw hides the icon for IDs of zero or below and otherwise passes
 * the ID to the icon. A click sends Type up the hierarchy under the message name a subclass puts
 * in UpwardFunctionName, and no receiver is required.
 */
using System;
using UnityEngine;

public class BaseItemRenderer<T> : UIComponent 
{
    public UISprite spriteBackGround;
    public DNMIcon iconItemIcon;

    protected string UpwardFunctionName;

    private T type;
    public T Type
    {
        get { return type; }
        set 
        {
            type = value;
            Invalidate(false);
        }
    }

    private int iItemID;
    public int ItemID
    {
        get { return iItemID; }
        set
        {
            iItemID = value;
            Invalidate(false); 
        }
    }

    protected override void Initialize()
    {
        Invalidate(false);
    }

    protected override void Redraw()
    {
        if (ItemID <= 0)
        {
            NGUITools.SetActive(iconItemIcon.gameObject, false, false);
        }
        else
        {
            NGUITools.SetActive(iconItemIcon.gameObject, true, false);
            iconItemIcon.UpdateValue(ItemID);
        }
    }

    protected override void Destroy()
    {
    }

    public virtual void OnClick()
    {
        base.SendMessageUpwards(UpwardFunctionName, Type, SendMessageOptions.DontRequireReceiver);
    }

    public virtual void ShowGameObj(bool bShow)
    {
        // Returns quietly when the cached object is missing instead of throwing.
        if (CachedGameObject == null) return;
        NGUITools.SetActive(this.CachedGameObject, bShow);
    }
}

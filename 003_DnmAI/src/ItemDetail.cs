/*
 * Base popup showing an item's name, part text, description, icon and rank; a subclass sets Data,
 * calls UpdateInfo and implements Close.
 */
using UnityEngine;

public abstract class ItemDetail<T> : UIView where T : BaseItem
{
    public UILabel labelName;        
    public UILabel labelPart;     
    public UILabel labelTip;
    public UIButton btnClose;
    public DNMIcon ItemIcon;

    public UISprite spriteRank;
    
    protected T refItem;

    public T Data
    {
        get { return refItem; }
        set { refItem = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        // btnClose must be assigned, since its click is wired to Close here.
        UIEventListener.Get(btnClose.gameObject).onClick += Close;
    }

    protected abstract void Close(GameObject go);
    
    public virtual void UpdateInfo()
    {
        labelName.text = ConstDataUtil.GetItemName(refItem.ItemID);     
        labelPart.text = ConstDataUtil.GetVariableText(5, (int)refItem.Type);
        if (null != labelTip)
            labelTip.text = ConstDataUtil.GetItemInfo(refItem.ItemID);

        // Unlike labelTip, ItemIcon and spriteRank are required here, and refItem must be set
        // first.
        ItemIcon.UpdateValue(refItem.ItemID);

        spriteRank.spriteName = ConstDataUtil.GetIntensityIconNameWithBG(refItem.Data.n_INTENSITY); 

        if (null != labelTip)
        {
            labelTip.effectStyle = UILabel.Effect.None;
            labelTip.color = new Color(0, 0, 0);
        }
    }
}

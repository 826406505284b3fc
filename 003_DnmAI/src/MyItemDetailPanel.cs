/*
 * Detail popup for a non-equipment backpack item that shows its stack count and offers a sell
 * action, with a quantity step for stacks.
 */
using System;
using DivinaMProtocol;
using UnityEngine;

public class MyItemDetailPanel : ItemDetail<BackpackItem>
{
    public UILabel labelStack;
    
    public UIButton btnSell;
    
    protected override void OnReset()
    { }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(btnClose.gameObject).onClick += this.Close;
        UIEventListener.Get(this.btnSell.gameObject).onClick += OnSellItem;
    }
    
    protected override void OnShow(object info)
    {
        IsCloseable = true;
        refItem = info as BackpackItem;
        this.UpdateInfo();
    }

    void BlackMaskClickHandler()
    {
        Singleton<UIManager>.Instance.Close(this);
    }

    public override void UpdateInfo()
    {
        base.UpdateInfo();
        // refItem must be set here; OnShow assigns it from info before calling this method.
        labelStack.text = refItem.StackNum.ToString();
    }

    protected override void Close(GameObject go)
    {
        Singleton<UIManager>.Instance.Close(UIName.MyItemDetail);
    }
    
    public void OnSellItem(GameObject go)
    {
        // A single unit goes straight to the sell message box. Larger stacks first open a quantity
        // popup that is capped at the stack size and shows the unit price, and its OK calls the
        // same message box. The detail popup closes in both cases.
        if(refItem.StackNum == 1)
        {
            ModuleBase<ItemModule>.Instance.SellItemMessageBox(refItem);
            Singleton<UIManager>.Instance.Close(UIName.MyItemDetail);
        }
        else
        {
            string name = ConstDataUtil.GetItemName(refItem.ItemID);
            Singleton<UIManager>.Instance.Popup(UIName.CheckPopController, new CheckPopupParam<BaseItem>()
                                                                           {
                                                                               Data = refItem,
                                                                               OnOKButtonClick = (newObj) =>
                                                                                                 {
                                                                                                     // The lambda's argument is ignored; refItem itself
                                                                                                     // is passed on.
                                                                                                     ModuleBase<ItemModule>.Instance.SellItemMessageBox(refItem);
                                                                                                 },
                                                                               Name = name,
                                                                               Price = refItem.Price,
                                                                               Max = refItem.StackNum,
                                                                               Type = MsgType.Sell
                                                                           });
            Singleton<UIManager>.Instance.Close(UIName.MyItemDetail);
        }
    }
}

/*
 * Detail popup for an equipment item in the backpack, with sell and equip actions. Equip opens the
 * card list to select a single card, closes this popup and stores the item's UID on the item list
 * panel. ItemPanelController.OnShow equips the stored item when it later receives a card array.
 */
using System;
using UnityEngine;
using DivinaMProtocol;

public class MyEquipmentDetailPanel : EquipmentDetail<BackpackItem>
{
    #region PERTERTIES
    public UIButton btnEnhance;
    public UIButton btnEquip;
    public UIButton btnSell;

    public UILabel labelAttackEx;
    public UILabel labelDefenceEx;
    public UILabel labelHealthPointEx;

    public UILabel labelMounter;
    #endregion

    #region UIView Callback Method
    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(btnClose.gameObject).onClick += this.Close;
        UIEventListener.Get(btnSell.gameObject).onClick += OnSellItem;
        UIEventListener.Get(btnEquip.gameObject).onClick += OnEquipItem;
    }

    protected override void OnShow(object info)
    {
        IsCloseable = true;
        refItem = info as BackpackItem;
        this.UpdateInfo();
    }
    #endregion
    #region Method
    void BlackMaskClickHandler()
    {
        Singleton<UIManager>.Instance.Close(this);
    }
    #endregion

    #region Implement EquipmentDetail<BackpackItem>
    public override void UpdateInfo()
    {
        base.UpdateInfo();
        
        // Stat labels are forced to black after the base update, and the mounter label is emptied.
        labelAttack.color = Color.black;
        labelDefence.color = Color.black;
        labelHealthPoint.color = Color.black;
        
        labelMounter.text = String.Empty;
    }

    protected override void Close(GameObject go)
    {
        Singleton<UIManager>.Instance.Close(UIName.MyEquipmentDetail);
    }
    #endregion

    #region Events
    public void OnSellItem(GameObject go)
    {
        // Selling goes through the item module's message box, and this popup closes right away.
        ModuleBase<ItemModule>.Instance.SellItemMessageBox(this.refItem);
        Singleton<UIManager>.Instance.Close(UIName.MyEquipmentDetail);
    }

    public void OnEquipItem(GameObject go)
    {
        CardPanelOption option = new CardPanelOption();
        option.Type = CardListType.Select;
        option.MaxSelectedNum = 1;
        option.Type = CardListType.Select;
        
        Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, option);

        Singleton<UIManager>.Instance.Close(UIName.MyEquipmentDetail);
        
        // If the item list panel is not found, no UID is stored, and a card chosen later is not
        // equipped.
        ItemPanelController itemPanelController = Singleton<UIManager>.Instance.FindUI(UIName.ItemList) as ItemPanelController;
        if (itemPanelController != null)
        {
            itemPanelController.preservedEquipmentUID = this.refItem.UniqueID;
        }
    }
    #endregion
}

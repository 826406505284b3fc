/*
 * Compact party member cell bound to a CardSlot that draws the card's chest texture, level, name,
 * element and role icon, and marks slot roles by list position. Setting Data moves the
 * OnVariablesChanged subscription from the old slot to the new one, so changes to the slot redraw
 * this cell, and Destroy removes it. Disabled slots are dimmed and do not forward clicks to the
 * list view.
 */
using DivinaMProtocol;
using UnityEngine;

public class SmallPartyMemberItemRenderer : AbstractItemRenderer {
    public UITextureLoader chestLoader;
    public UILabel levelField;
    public UILabel nameField;
    public ElementIcon cardElementIcon;
    public UISprite CardRoleType;

    public GameObject infoView;
    public GameObject leaderMark;
    public GameObject supportMark;
    public GameObject friendMask;

    protected CardSlot item;
    private ColorController colorController;

    public override object Data {
        set {
            base.Data = value;
            if (item != null) {
                // Unsubscribes before rebinding so a slot this cell no longer shows cannot trigger
                // redraws.
                item.OnVariablesChanged -= Invalidate;
            }
            item = data as CardSlot;
            if (item != null) {
                item.OnVariablesChanged += Invalidate;
            }
            Invalidate(false);
        }
    }

    protected override void Initialize() {
        colorController = GetComponent<ColorController>();
        if (colorController == null) {
            colorController = gameObject.AddComponent<ColorController>();
        }
        // The "LoadingMark" prefab from Resources is given to the loader as its loading
        // placeholder.
        chestLoader.loadingPrefab = Resources.Load<GameObject>("LoadingMark");
    }

    private void OnClick() {
        if (item != null && item.IsEnable == true) {
            this.listView.DispatchItemClick(item);
        }
    }

    protected override void Destroy() {
        if (item != null) {
            item.OnVariablesChanged -= Invalidate;
            item = null;
        }
    }

    protected override void Redraw() {
        if (item != null && item.CurrentItem != null) {
            NGUITools.SetActive(infoView, true, false);
            CardItem cardItem = item.CurrentItem;
            chestLoader.Load(AssetHelper.GetChestPath(cardItem.CardID, cardItem.IconTextureID));
            levelField.text = item.Level.ToString();
            nameField.text = cardItem.GetCardName();
            cardElementIcon.Type = (int)cardItem.Element;
            CardRoleType.spriteName = ConstDataUtil.GetClassIconName((RoleType)cardItem.Data.n_ROLE_TYPE, cardItem.Data.n_MAGICAREA);
        }
        else {
            // An empty slot hides the info view and stops any chest load in progress.
            NGUITools.SetActive(infoView, false, false);
            chestLoader.UnloadAndStop();
        }
        // Positions 0, 3 and 4 get the leader, support and friend markers; 0 and 3 match the slots
        // PartyPanelController treats as leader and support.
        NGUITools.SetActive(leaderMark, DataIndex == 0, false);
        NGUITools.SetActive(supportMark, DataIndex == 3, false);
        NGUITools.SetActive(friendMask, DataIndex == 4, false);

        // A null slot counts as enabled, and disabled slots are tinted with a quarter-strength
        // grey.
        if (item == null || item.IsEnable == true) {
            colorController.ResetColor();
        }
        else {
            colorController.ChangeColor(new Color(0.25f, 0.25f, 0.25f, 0.25f));
        }
    }

    private void InfoBtnClickHandler() {
        this.SendMessageUpwards("ShowMemberInfo", data);
    }
}

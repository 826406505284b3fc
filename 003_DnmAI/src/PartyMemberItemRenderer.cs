/*
 * Extends the small member renderer with HP, attack and defence text and a class icon built from
 * the card's role type and magic area. The cheer button is set inactive in Awake and on every
 * Redraw, whichever branch runs. OnCheerCardClick opens the cheer card selection only for a card
 * at or above SUPPORT_LV_LIMIT, and otherwise shows message 1235 with that level.
 */
using UnityEngine;
using DivinaMProtocol;

public class PartyMemberItemRenderer : SmallPartyMemberItemRenderer
{
    public UILabel hpField;
    public UILabel atkField;
    public UILabel defField;
    public UIButton infoBtn;
    public BoxCollider CheerButton;
    public GameObject GroupCheerEnable;
    public GameObject GroupCheerDisable;
    public DNMIcon CheerIcon;

    protected override void Awake()
    {
        NGUITools.SetActive(CheerButton.gameObject, false);
        base.Awake();
    }
    protected override void Redraw()
    {
        base.Redraw();
        if (item != null && item.CurrentItem != null)
        {
            CardItem cardItem = item.CurrentItem;
            hpField.text = cardItem.HealthPoint.ToString();
            atkField.text = cardItem.Attack.ToString();
            defField.text = cardItem.Defence.ToString();
            CardRoleType.spriteName = ConstDataUtil.GetClassIconName((RoleType)(byte)cardItem.Data.n_ROLE_TYPE, cardItem.Data.n_MAGICAREA);

            NGUITools.SetActive(CheerButton.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(CheerButton.gameObject, false);
        }

       
    }

    private void OnCheerCardClick(GameObject go)
    {
        if (item == null || item.CurrentItem == null)
        {
            return;
        }
        int cheeerLimitLv = ConstDataUtil.GetIVariable("SUPPORT_LV_LIMIT");
        // For example, with a limit of 30, a level 29 card gets the message and a level 30 card
        // proceeds.
        if (item.CurrentItem.Level < cheeerLimitLv)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(1235, (cheeerLimitLv)));
            return;
        }
        Singleton<UIManager>.Instance.OpenNextPage(UIName.SelectCheerCard, item.CurrentItem);
    }
    
}

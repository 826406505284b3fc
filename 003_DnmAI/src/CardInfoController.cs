/*
 * Shows the details of one selected card: its leader and active skill views, its properties panel
 * and a confirm button. When a selection list arrives, the last card in it becomes the current
 * card, and any change of current card triggers a redraw. Tapping a skill icon opens a tip filled
 * from a data table row. While the tip is open, a global press listener closes it on the next
 * press, and disabling the component or clearing the card also closes it. The confirm button
 * either opens the card detail page or, in select mode, sends the selection upwards.
 */
using System.Collections.Generic;
using UnityEngine;
using Galnevia.Common;
//卡片详细信息界面 包括卡片的技能，属性等
public class CardInfoController : UIComponent
{
    /// <summary>
    /// When true, the confirm button returns the selection through a Return message instead of
    /// opening the detail page.
    /// </summary>
    private bool useSelect = false;

    public const string ON_CARD_ICON_CLICK = "OnCardIconClick";

    public UISimpleList SkillListView;
    public GameObject SkillGroup;
    public CardSkillController LeaderSkillView;
    public CardSkillController ActiveSkillView;
    public CardPropertiesController CardPropertiesView;
    public GameObject ContextView;
    public GameObject TipView;
    public UILabel TipField;
    public DNMText TipNameField;

    public UIButton ConfirmBtn;
    public UILabel ConfirmField;
    public UILabel HintField;

    /// <summary>
    /// Guards the tip so the global press handler is added and removed only once per opening.
    /// </summary>
    private bool isOpenHelpTip = false;

    public bool UseSelect
    {
        get { return this.useSelect; }
        set { this.useSelect = value; }
    }

    private CardItem currentCardItem;
    private List<CardItem> selectionList;
    public CardItem CurrentCardItem
    {
        get { return this.currentCardItem; }
        set
        {
            if (this.currentCardItem == value)
                return;

            this.currentCardItem = value;

            Invalidate();
        }
    }

    private void OnDisable()
    {
        this.CloseHelpTip();
    }

    /// <summary>
    /// The most recently added card is shown: for a list of three cards, index 2 becomes current.
    /// An empty or null list clears the view.
    /// </summary>
    private void OnSelectionChanged(List<CardItem> selectionList)
    {
        this.selectionList = selectionList;

        if (selectionList != null && selectionList.Count > 0)
            this.CurrentCardItem = selectionList[selectionList.Count - 1];
        else
            this.CurrentCardItem = null;
    }

    private void CloseHelpTip()
    {
        if (!this.isOpenHelpTip)
            return;

        // Removing the handler keeps later presses from reaching this component once the tip is
        // closed.
        UIHelper.GlobalListener.onPress -= GlobalPressHandler;

        NGUITools.SetActive(this.TipView, false);

        this.isOpenHelpTip = false;
    }

    private void ShowSkillTip(string title, int level, string message)
    {
        if (this.isOpenHelpTip)
            return;

        this.isOpenHelpTip = true;

        NGUITools.SetActive(this.TipView, true);

        this.TipNameField.UpdateText(title, level);
        this.TipField.text = message;

        // Subscribed after the tip is shown; the next press anywhere closes it, reacting on press
        // down only.
        UIHelper.GlobalListener.onPress += GlobalPressHandler;
    }

    private void GlobalPressHandler(GameObject go, bool isPressed)
    {
        if (!isPressed)
            return;

        this.CloseHelpTip();
    }

    protected override void Initialize()
    {
        this.SkillListView.IsAutoHide = false;

        // Events named ON_CARD_ICON_CLICK are routed to CardIconClickHandler, which expects a
        // SkillItem as data and ignores anything else.
        this.AddEventListener(ON_CARD_ICON_CLICK, this.CardIconClickHandler);
        UIEventListener.Get(this.ConfirmBtn.gameObject).onClick = this.ConfirmBtnClickHandler;

        this.Invalidate();
    }

    protected override void Redraw()
    {
        if (this.currentCardItem != null)
        {
            NGUITools.SetActive(this.ContextView, true);
            this.LeaderSkillView.CurrentSkillItem = this.currentCardItem.LeaderSkill1;
            this.LeaderSkillView.Invalidate(true);
            this.ActiveSkillView.CurrentSkillItem = this.currentCardItem.ActiveSkill;
            this.ActiveSkillView.Invalidate(true);
            this.CardPropertiesView.CurrentCardItem = this.currentCardItem;
            this.CardPropertiesView.Invalidate(true);
        }
        else
        {
            this.CloseHelpTip();
            NGUITools.SetActive(this.ContextView, false);
        }

        // Confirm is possible only while a current card is set.
        this.ConfirmBtn.isEnabled = (this.CurrentCardItem != null);
    }

    protected override void Destroy()
    {
    }

    private void CardIconClickHandler(object data)
    {
        // A click while the tip is open only closes it, so a single tap never both closes and
        // reopens a tip.
        if (this.isOpenHelpTip)
        {
            this.CloseHelpTip();
            return;
        }

        SkillItem skillItem = data as SkillItem;

        if (skillItem != null)
        {
            // Name and content are read from table 501 by skill id; when no row is found, no tip
            // is shown.
            DataRow row = ConstDataReader.Instance.GetRow(501, skillItem.SkillID);

            if (row != null)
                this.ShowSkillTip(row.Field<string>("s_NAME"), skillItem.Level, row.Field<string>("s_CONTENT"));
        }
    }

    private void ConfirmBtnClickHandler(GameObject go)
    {
        if (this.currentCardItem == null)
            return;

        if (!this.useSelect)
            Singleton<UIManager>.Instance.OpenNextPage(UIName.MyCardDetail, this.currentCardItem);
        else
            this.SendMessageUpwards("Return", this.selectionList.ToArray());
    }
}

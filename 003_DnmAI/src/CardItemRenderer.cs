/*
 * Renders one card cell in a scrolling card selector. Each cell follows its card's
 * OnVariablesChanged event, and Redraw shows either a remove placeholder, an empty cell or the
 * full info view. UpdateInfoView fills in the icon, selection number, corner mark, element and
 * rank icons, a stat chosen by the sort type, the name, the disabled state with its reason text
 * and the new-card badge. When a selector option is set, it also handles the lock icon and the
 * cheer card group. A DisableReason other than None disables the cell so OnClick ignores it, while
 * lock clicks and long presses are sent upwards as messages.
 */
using Galnevia.Common;
using UnityEngine;
//卡片滑动列表中的卡片渲染
public class CardItemRenderer : AbstractSelectorItemRenderer
{

    /// <summary>
    /// Why a cell can't be picked. Any value but None disables the cell and selects a reason text
    /// in UpdateInfoView.
    /// </summary>
    public enum Disable_Reason
    {
        None,
        Cost,
        Evolution,
        Party,
        Agent,
        Lock,
    }

    const int TEXT_LEVEL = 95;

    public UISprite SpriteActiveSkill;
    public DNMIcon cardIcon;
    public UILabel infoField;
    public UILabel nameField;
    public GameObject infoView;
    public GameObject removeView;
    public ColorController colorController;

    public UISprite mainMark;

    public NumberController selectionNumberController;

    //稀有度，属性，不能选择原因
    public NumberIcon rankIcon;
    public NumberIcon elementIcon;
    public UILabel reasonField;

    public UISprite newIcon;

    private CardItem cardItem;
    private string textLevel;
    public GameObject LockGameObject;
    public UISprite LockSprite;
    public UISprite UnlockSprite;
    /// <summary>
    /// Tint the colour controller applies to blackened or disabled cells: a quarter of full
    /// brightness at half opacity.
    /// </summary>
    public Color disableColor = new Color(.25f, .25f, .25f, .5f);
    private Disable_Reason disableReason = Disable_Reason.None;

    public BoxCollider CheerButton;
    public GameObject GroupCheerEnable;
    public GameObject GroupCheerDisable;
    public DNMIcon CheerIcon;

    public override object Data
    {
        set
        {
            // Unsubscribes from the previous card before switching, so the old card no longer
            // redraws this cell.
            if (cardItem != null)
                cardItem.OnVariablesChanged -= this.Invalidate;

            cardItem = value as CardItem;

            // base.Data receives the cast result, so a value that isn't a CardItem is stored as
            // null and the cell draws as empty.
            base.Data = cardItem;

            if (cardItem != null)
                cardItem.OnVariablesChanged += this.Invalidate;
        }
    }

    //不能选择的原因，无，费用，进化，队伍，代理，上锁
    public Disable_Reason DisableReason
    {
        get
        {
            return disableReason;
        }
        set
        {
            if (this.disableReason == value)
                return;
            this.disableReason = value;

            this.Invalidate();
        }
    }
    protected override void Initialize()
    {
        textLevel = ConstDataUtil.GetUIText(TEXT_LEVEL);
        if (LockGameObject != null)
            UIEventListener.Get(LockGameObject).onClick += OnLockClick;
        // The cheer button starts hidden; UpdateInfoView shows it only when the option's
        // ShowCheerIcon asks for it.
        if (this.CheerButton != null)
            NGUITools.SetActive(this.CheerButton.gameObject, false);
    }
    //更新显示界面
    protected override void Redraw()
    {
        if (cardItem != null)
        {
            NGUITools.SetActive(infoView, !IsRemoveTarget, false);

            UpdateInfoView(SelectedIndex);
        }
        else
        {
            // An empty cell unloads the icon, hides the info view and resets the element icon to
            // number 0.
            cardIcon.UnloadAndStop();
            NGUITools.SetActive(infoView, false, false);

            if (this.elementIcon != null)
                this.elementIcon.Number = 0;
        }
    }

    //更新卡片，卡片排序列表的渲染界面
    private void UpdateInfoView(int selectedIndex)
    {
        if (!IsRemoveTarget)
        {
            //卡片渲染界面不等于null，不显示移除界面
            NGUITools.SetActive(removeView, false, false);
            NGUITools.SetActive(infoView, true, false);  //显示位置，稀有度，技能等级
            cardIcon.UpdateValue(this.cardItem);

            CardSelectorOption option = (CardSelectorOption)this.Option;

            if (selectedIndex >= 0 && !this.HideSelectTip)
            {
                NGUITools.SetActive(this.selectionNumberController.gameObject, true, false);
                if (AllowMultiSelect)
                {
                    // In multi-select mode the number is selectedIndex + 2, so index 0 shows 2 and
                    // index 3 shows 5; single select always shows 1. A negative index or
                    // HideSelectTip hides the number.
                    selectionNumberController.Number = selectedIndex + 2;
                }
                else
                    selectionNumberController.Number = 1;
            }
            else
                NGUITools.SetActive(this.selectionNumberController.gameObject, false, false);

            this.UpdateMark(option);
            //卡片属性
            int magicArea = this.cardItem.Data.n_MAGICAREA;
            // n_MAGICAREA is read as a bit flag: only a value with exactly one of the low six bits
            // set maps to element i + 1. For 8 (1 << 3), elementType is 4 and the icon shows 3.
            // Values such as 0, 3 or 64 match no single bit and fall back to 1, shown as 0.
            int elementType = 1;
            for (int i = 0; i < 6; i++)
            {
                if (magicArea == (1 << i))
                {
                    elementType = i + 1;
                    break;
                }
            }

            if (this.elementIcon != null)
                this.elementIcon.Number = elementType - 1;

            // The icon numbers sit one below the data value, so intensity 1 shows rank icon number
            // 0.
            this.rankIcon.Number = this.cardItem.Data.n_INTENSITY - 1;

            if (SpriteActiveSkill != null)
            {
                SpriteActiveSkill.spriteName = ConstDataUtil.GetClassIconName(cardItem.Role, cardItem.MagicField);
            }

            this.infoField.text = string.Empty;

            // Attack, cost, defence and HP show that stat; every other sort type, including
            // unlisted ones, shows the formatted level.
            switch ((CardSortType)this.SortType)
            {
                case CardSortType.ATTACK:
                    this.infoField.text = this.cardItem.Attack.ToString();
                    break;
                case CardSortType.COST:
                    this.infoField.text = this.cardItem.Cost.ToString();
                    break;
                case CardSortType.DEFENCE:
                    this.infoField.text = this.cardItem.Defence.ToString();
                    break;
                case CardSortType.HP:
                    this.infoField.text = this.cardItem.HealthPoint.ToString();
                    break;
                default:
                    this.infoField.text = StringParseUtil.Parse(this.textLevel, this.cardItem.Level);
                    break;
            }

            //名字
            this.nameField.text = this.cardItem.GetCardName();

            // IsEnabled follows DisableReason alone, and OnClick reads it to ignore taps on
            // disabled cells.
            if (this.disableReason != Disable_Reason.None)
                this.IsEnabled = false;
            else
                this.IsEnabled = true;

            // A disabled cell is always tinted, and useBlack tints an enabled one too; otherwise
            // the original colour is restored.
            if (this.useBlack || !IsEnabled)
                colorController.ChangeColor(disableColor);
            else
                colorController.ResetColor();

            //不能选择原因的文字
            if (this.reasonField != null)
            {
                string text = string.Empty;

                // None, or any reason without a case here, leaves the label empty.
                switch (this.disableReason)
                {
                    case Disable_Reason.Cost:
                        text = ConstDataUtil.GetUIText(737);
                        break;
                    case Disable_Reason.Agent:
                        text = ConstDataUtil.GetUIText(735);
                        break;
                    case Disable_Reason.Party:
                        text = ConstDataUtil.GetUIText(734);
                        break;
                    case Disable_Reason.Lock:
                        text = ConstDataUtil.GetUIText(736);
                        break;
                    case Disable_Reason.Evolution:
                        text = ConstDataUtil.GetUIText(741);
                        break;
                    default:
                        break;
                }

                this.reasonField.text = text;
            }
            //设置新图标隐藏显示
            if (this.newIcon != null)
            {
                // The badge follows the card module's new-card check for this card's unique id.
                this.newIcon.gameObject.SetActive(ModuleBase<CardModule>.Instance.IsNewGet(this.cardItem.UniqueID));
            }
            if (option != null)
            {
                // ShowLockIcon(true, true) shows a clickable lock. The false case hides the lock
                // object, and the collider is left untouched because the object is then inactive.
                if (option.ShowLockIcon)
                {
                    ShowLockIcon(true, true);
                }
                else
                {
                    ShowLockIcon(false, false);
                }
                if (this.CheerButton != null)
                {
                    NGUITools.SetActive(this.CheerButton.gameObject, option.ShowCheerIcon);
                }
                // The cheer group switches on the SUPPORTED_AMOUNT1 variable. A level below it
                // shows the disabled group; an equal or higher level shows the enabled group and
                // the card found by the cheer card id.
                if (cardItem.Level < ConstDataUtil.GetIVariable("SUPPORTED_AMOUNT1")) //等级不足
                {
                    if (this.GroupCheerDisable != null)
                    {
                        NGUITools.SetActive(this.GroupCheerDisable, true);
                    }
                    if (null != this.GroupCheerEnable)
                    {
                        NGUITools.SetActive(this.GroupCheerEnable, false);
                    }
                }
                else
                {
                    if (this.GroupCheerDisable != null)
                    {
                        NGUITools.SetActive(this.GroupCheerDisable, false);
                    }
                    if (null != this.GroupCheerEnable)
                    {
                        NGUITools.SetActive(this.GroupCheerEnable, true);
                    }
                    if (this.CheerIcon != null && this.cardItem.CardInfo != null)
                    {
                        this.CheerIcon.UpdateValue(ModuleBase<CardModule>.Instance.FindCardByUID(this.cardItem.CardInfo.m_iCheerCardID));
                    }
                }
            }
            else
            {
                // Without an option, both the lock icon and the cheer button are hidden.
                ShowLockIcon(false, false);
                if (this.CheerButton != null)
                {
                    NGUITools.SetActive(this.CheerButton.gameObject, false);
                }
            }
        }
        else
        {//开启移除界面
            // A remove target shows only the remove view: the info view and selection number are
            // hidden, and the element icon is reset to 0.
            NGUITools.SetActive(removeView, true, false);
            NGUITools.SetActive(infoView, false, false);
            NGUITools.SetActive(this.selectionNumberController.gameObject, false, false);

            if (this.elementIcon != null)
                this.elementIcon.Number = 0;
        }
    }
    //一些图标的显示（右上角）
    protected virtual void UpdateMark(CardSelectorOption option)
    {
        // Marks are tried in order and the first that applies wins: the agent mark when the option
        // shows agents (only for player agents), then main or sub party, then a nonzero cheer card
        // id; otherwise the mark is hidden. With isShowAgent set, a party card that isn't an agent
        // shows no mark.
        if (option != null && option.isShowAgent)
        {
            //特殊图标
            if (this.cardItem.IsPlayerAgent())
            {
                mainMark.enabled = true;
                mainMark.spriteName = "U_SHARE_045";
            }
            else
                mainMark.enabled = false;
        }
        else if (this.cardItem.State == CardState.MAIN_PARTY
            || this.cardItem.State == CardState.SUB_PARTY)
        {
            mainMark.enabled = true;
            mainMark.spriteName = "U_SHARE_044";
        }
        else if (this.cardItem.CardInfo != null && this.cardItem.CardInfo.m_iCheerCardID != 0)
        {
            mainMark.enabled = true;
            mainMark.spriteName = "U_MAIN_001_FUN_019";
        }
        else
            mainMark.enabled = false;
    }

    private void OnLongPress()
    {
        // Only cards flagged LongPressToShowPlayerInfo react to a long press.
        if (cardItem != null && cardItem.LongPressToShowPlayerInfo)
        {
            // DontRequireReceiver lets the message go out even when no parent handles it; the
            // detail page opens either way.
            this.SendMessageUpwards("OnLongPressHandler", cardItem, SendMessageOptions.DontRequireReceiver);

            Singleton<UIManager>.Instance.OpenNextPage(UIName.MyCardDetail, cardItem);
        }
    }

    public override void OnClick()
    {
        //不能选择，返回
        if (!IsEnabled)
            return;

        base.OnClick();
    }

    //上锁与解锁
    public void OnLockClick(GameObject gameObject)
    {
        if (cardItem == null)
            return;

        // Sends the raw data field, not the cast card, to a parent's LockClickHandler; the cell
        // itself does not change CardProtected.
        this.SendMessageUpwards("LockClickHandler", this.data, SendMessageOptions.DontRequireReceiver);
    }

    private void ShowLockIcon(bool show, bool canClick)
    {
        if (this.LockGameObject == null)
        {
            return;
        }
        NGUITools.SetActive(this.LockGameObject, show);
        // Sprites and collider are touched only when the lock object is itself active, so hiding
        // it skips them.
        if (this.LockGameObject.activeSelf)
        {
            // Exactly one of the lock and unlock sprites is shown, matching CardProtected.
            NGUITools.SetActive(LockSprite.gameObject, this.cardItem.CardProtected);
            NGUITools.SetActive(UnlockSprite.gameObject, !this.cardItem.CardProtected);

            BoxCollider lockButton = this.LockGameObject.GetComponent<BoxCollider>();
            if (lockButton != null)
            {
                lockButton.enabled = canClick;
            }
        }
    }

    private void OnCheerCardClick(GameObject go)
    {
        if (this.cardItem == null)
            return;
        // A card below the SUPPORT_LV_LIMIT variable is refused with a message built from text
        // 1235 and that limit; otherwise the cheer card selection page opens for this card.
        int etcValue = ConstDataUtil.GetIVariable("SUPPORT_LV_LIMIT");
        if (this.cardItem.Level < etcValue)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(1235, etcValue));
            return;
        }
        Singleton<UIManager>.Instance.OpenNextPage(UIName.SelectCheerCard, cardItem);
    }
}

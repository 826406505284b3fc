/*
 * Shows one card as a small icon: the card picture, its role type, and one extra field chosen by
 * the current sort type, such as attack, cost or a rarity view. The icon listens to the card's
 * OnVariablesChanged event, so changes on the card redraw it. The CardItem setter moves that
 * subscription when the card is swapped, and Destroy drops it. Every change of card or sort type
 * goes through Invalidate, and Redraw rebuilds the whole view from those two fields.
 */
using Galnevia.Common;
//卡片图标
public class CardIcon : UIComponent
{
    /// <summary>
    /// Id of the UI text used as the level format string; it is read once in Initialize.
    /// </summary>
    const int TEXT_LEVEL = 95;

    public DNMIcon Icon;
    public CardTypeController CardTypeView;
    public RareController RareView;
    public UILabel InfoField;

    private string textLevel;
    private CardItem cardItem;
    private CardSortType sortType;

    public CardItem CardItem
    {
        get { return this.cardItem; }
        set
        {
            // Assigning the same card again does nothing, which also keeps Invalidate from being
            // subscribed twice.
            if (this.cardItem == value)
                return;

            if (this.cardItem != null)
                this.cardItem.OnVariablesChanged -= this.Invalidate;

            this.cardItem = value;

            if (this.cardItem != null)
                this.cardItem.OnVariablesChanged += this.Invalidate;

            this.Invalidate();
        }
    }

    public CardSortType SortType
    {
        get { return this.sortType; }
        set
        {
            if (this.sortType == value)
                return;

            this.sortType = value;

            this.Invalidate();
        }
    }

    protected override void Initialize()
    {
        this.textLevel = ConstDataUtil.GetUIText(TEXT_LEVEL);

        this.Invalidate();
    }

    protected override void Redraw()
    {
        // Both extra displays are cleared first, so only the one chosen by the sort type below
        // ends up visible.
        this.InfoField.text = string.Empty;
        NGUITools.SetActive(this.RareView.gameObject, false);

        if (this.cardItem != null)
        {
            NGUITools.SetActive(this.CardTypeView.CachedGameObject, true);
            this.Icon.UpdateValue(this.cardItem);
            this.CardTypeView.Type = this.cardItem.Role;

            switch (this.sortType)
            {
                case CardSortType.ATTACK:
                    this.InfoField.text = this.cardItem.Attack.ToString();
                    break;
                case CardSortType.COST:
                    this.InfoField.text = this.cardItem.Cost.ToString();
                    break;
                case CardSortType.DEFENCE:
                    this.InfoField.text = this.cardItem.Defence.ToString();
                    break;
                case CardSortType.HP:
                    this.InfoField.text = this.cardItem.HealthPoint.ToString();
                    break;
                case CardSortType.LEVEL:
                // LEVEL, TYPE and NO all show the level, formatted through the text read in
                // Initialize. A sort type not listed leaves the field empty.
                case CardSortType.TYPE:
                case CardSortType.NO:
                    this.InfoField.text = StringParseUtil.Parse(this.textLevel, this.cardItem.Level);
                    break;
                case CardSortType.RARE:
                    NGUITools.SetActive(this.RareView.gameObject, true);
                    this.RareView.Rank = this.cardItem.Rare;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // With no card the picture is cleared and the type view hidden; the info field was
            // already emptied above.
            this.Icon.Clean();

            NGUITools.SetActive(this.CardTypeView.gameObject, false);
        }
    }

    protected override void Destroy()
    {
        if (this.cardItem != null)
        {
            // Unsubscribing here stops the card from keeping a destroyed icon in its event list.
            this.cardItem.OnVariablesChanged -= this.Invalidate;
            this.cardItem = null;
        }
    }
}

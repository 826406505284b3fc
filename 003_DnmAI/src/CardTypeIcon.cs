/// <summary>
/// Sets its element Type from a card's n_MAGICAREA, given either the card row or an id looked up in
/// CARD_DATA.
/// </summary>
public class CardTypeIcon : ElementIcon {

    public CardTypeIcon() {
    }

    public void UpdateCard(CARD_DATA data)
    {
        // A null row, such as a failed lookup, leaves Type unchanged.
        if (data != null)
        {
            this.Type = data.n_MAGICAREA;
        }
    }

    public void UpdateCard(int id)
    {
        // The id is converted before the lookup, so callers pass the unconverted id.
        id = ConstDataUtil.FullToHalf(id);
        var data = ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA, id);
        this.UpdateCard(data);
    }
}

/// <summary>
/// Renders an enhance-type item, naming itself "CardStrengthenRenderer" and switching its icon to
/// item type after base Awake.
/// </summary>
public class CardStrengthenRenderer : BaseItemRenderer<CardStrengthenController.EnhanceType>
{
    public CardStrengthenRenderer()
    {
        UpwardFunctionName = "CardStrengthenRenderer";
    }

    protected override void Awake()
    {
        base.Awake();
        iconItemIcon.Type = DNMIcon.IconType.ITEM;
    }
}

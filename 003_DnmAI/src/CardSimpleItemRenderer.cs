/*
 * Shows one card as an icon with a rank number, and redraws whenever the bound card reports
 * changed variables. The Data setter moves the OnVariablesChanged subscription from the old card
 * to the new one.
 */
using DivinaMProtocol;

public class CardSimpleItemRenderer : AbstractSelectorItemRenderer
{
	public DNMIcon cardIcon;
    public NumberIcon rankIcon;

	private CardItem cardItem;

	public override object Data
	{
		set
		{
			if (cardItem != null)
			{
				// Unsubscribing first stops a card that has been replaced from still invalidating
				// this renderer.
				cardItem.OnVariablesChanged -= Invalidate;
			}

			cardItem = value as CardItem;
			base.Data = cardItem;

			if (cardItem != null)
			{
				cardItem.OnVariablesChanged += Invalidate;
			}
		}
	}

	protected override void Initialize()
	{
	}

	protected override void Redraw()
	{
		if (cardItem != null)
		{
			UpdateInfoView();
		}
	}

	private void UpdateInfoView()
	{
		cardIcon.UpdateValue(cardItem);

		int role = cardItem.Data.n_MAGICAREA;
		int roleBit = 0;
		for (int i = 0; i < 6; ++i)
		{
			roleBit = 1 << i;
			if (role == roleBit)
			{
				break;
			}
		}

        // The displayed rank is one less than the card's intensity, so intensity 3 shows as 2.
        rankIcon.Number = cardItem.Data.n_INTENSITY - 1;
	}
}

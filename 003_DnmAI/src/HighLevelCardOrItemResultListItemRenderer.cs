/// <summary>
/// After the base row is drawn, a card or item entry also gets an intensity sprite taken from its
/// CARD_DATA or ITEM_DATA row. Rows with no data, another reward type or no matching table row get
/// nothing extra.
/// </summary>
public class HighLevelCardOrItemResultListItemRenderer : GachaResultListItemRenderer
{
	protected override void Redraw()
	{
		base.Redraw();
		if(ItemData == null)
		{
			return;
		}
		if(ItemData.ItemType == REWARD_ICON_TYPE.Card)
		{
			CARD_DATA cardRowData = ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA,ItemData.ItemID);
			if(cardRowData != null)
			{
				RewardIcon.ShowIntensitySprite(ItemData.ItemType , cardRowData.n_INTENSITY);
			}
		}else if(ItemData.ItemType == REWARD_ICON_TYPE.Item)
		{
			ITEM_DATA itemRowData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA,ItemData.ItemID);
			if(itemRowData != null)
			{
				RewardIcon.ShowIntensitySprite(ItemData.ItemType , itemRowData.n_INTENSITY);
			}
		}			
	} 
}

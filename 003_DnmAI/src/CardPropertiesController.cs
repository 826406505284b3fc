/*
 * Shows a CardItem's name, stats, rarity, level, cost and experience progress. Setting a different
 * CurrentCardItem triggers Invalidate, and Redraw fills the fields; a null item leaves them
 * unchanged.
 */
using UnityEngine;
using Galnevia.Common;

public class CardPropertiesController : UIComponent
{
	public DNMText HpField;
	public DNMText AtkField;
	public DNMText DefField;
	public UILabel NameField;
	public RareController RareIcon;
	public DNMText LevelField;
	public DNMText NextExpField;
	public DNMText CostField;
	public UISlider ExpProgressBar;


	CardItem currentCardItem;

	public CardItem CurrentCardItem {
		get { return currentCardItem; }
		set {
			if (currentCardItem == value) {
				return;
			}
			currentCardItem = value;
			Invalidate (false);
		}
	}

	protected override void Initialize ()
	{

	}

	protected override void Redraw ()
	{
		if (currentCardItem != null) {
			// Looks up the name in a const-data table by CardID. A missing row gives an empty
			// name.
			DataRow factorRow = ConstDataReader.Instance.GetRow (508, currentCardItem.CardID);
			if (factorRow != null) {
				NameField.text = factorRow.Field<string> ("s_NAME");
			} else {
				NameField.text = string.Empty;
			}

			HpField.UpdateText (currentCardItem.HealthPoint);
			AtkField.UpdateText (currentCardItem.Attack);
			DefField.UpdateText (currentCardItem.Defence);
			RareIcon.Rank = currentCardItem.Rare;
			LevelField.UpdateText (currentCardItem.Level);

			// Example: Exp 300 against 500 needed for the next level shows 200 remaining and fills
			// the bar to 0.6. Exp above the threshold shows 0. A threshold of 0 or less clears the
			// field and fills the bar.
			int nextExp = ConstDataUtil.GetCardLevelExp (currentCardItem.Level + 1, currentCardItem.Rare);
			if (nextExp > 0) {
				int remain = nextExp - currentCardItem.Exp;
				if (remain < 0) {
					remain = 0;
				}
				NextExpField.UpdateText (remain);
				ExpProgressBar.value = (float)currentCardItem.Exp / (float)nextExp;
			} else {
				NextExpField.Clean ();
				ExpProgressBar.value = 1.0f;
			}
			CostField.UpdateText (currentCardItem.Cost);
		}
	}

	protected override void Destroy ()
	{
	}
}

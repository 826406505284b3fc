/*
 * Draws one party slot from a CardSlot, showing its card's icon and stats plus the slot's level
 * and cost, and marks slot 0 as leader and slot 3 as support. It redraws whenever the slot reports
 * changed variables and forwards clicks upward as CardMemberClickHandler.
 */
using UnityEngine;

public class CardMemberItemRenderer : AbstractItemRenderer
{
	public CardIcon ActorIcon;
	public DNMText LevelField;
	public DNMText HpField;
	public DNMText AtkField;
	public DNMText DefField;
	public DNMText CostField;
	public GameObject InfoView;
	public GameObject LeaderMark;
	public GameObject SupportMark;

	CardSlot item;

	/// <summary>
	/// Unsubscribes from the previous slot before subscribing to the new one, so a reused renderer
	/// only redraws for its current slot.
	/// </summary>
	public override object Data {
		set {
			base.Data = value;
			if (item != null) {
				item.OnVariablesChanged -= Invalidate;
			}
			item = data as CardSlot;
			if (item != null) {
				item.OnVariablesChanged += Invalidate;
			}
		}
	}

	protected override void Initialize ()
	{

	}

	void OnClick ()
	{
		if (item != null) {
			SendMessageUpwards ("CardMemberClickHandler", item);
		}
	}

	protected override void Destroy ()
	{
		if (item != null) {
			item.OnVariablesChanged -= Invalidate;
			item = null;
		}
	}

	protected override void Redraw ()
	{
		if (item != null && item.CurrentItem != null) {
			NGUITools.SetActive (InfoView, true);
			NGUITools.SetActive (LeaderMark, DataIndex == 0);
			NGUITools.SetActive (SupportMark, DataIndex == 3);

			CardItem cardItem = item.CurrentItem;
			ActorIcon.CardItem = cardItem;
			ActorIcon.Invalidate (true);
			LevelField.UpdateText (item.Level);
			HpField.UpdateText (cardItem.HealthPoint);
			AtkField.UpdateText (cardItem.Attack);
			DefField.UpdateText (cardItem.Defence);
			CostField.UpdateText (item.Cost);
		} else {
			// An empty slot hides all card info.
			NGUITools.SetActive (InfoView, false);
		}
	}
}

/// <summary>
/// Renders one leader skill group entry, building a SkillItem from its skill id and filling the
/// level label by replacing "$V1" with the group number.
/// </summary>
public class WorldTreeTipListItemRenderer : AbstractSelectorItemRenderer
{
	public UILabel TreeLvField;
	public CardSkillController skillInfo;

	protected override void Redraw ()
	{
		if (data != null) {
			LEADERSKILL_GROUP leaderData = data as LEADERSKILL_GROUP;
			SkillItem skill = SkillItem.Create (leaderData.n_SKILL_ID, true);

			skillInfo.CurrentSkillItem = skill;
			string treeLv = ConstDataUtil.GetUIText(1207);
			TreeLvField.text = treeLv.Replace ("$V1", leaderData.n_GROUP.ToString ());
		}
	}
}

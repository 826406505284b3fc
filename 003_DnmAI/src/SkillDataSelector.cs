using System.Collections;

/// <summary>
/// Selector over SKILL_DATA rows (the medicinals of the pocket list).
/// </summary>
public class SkillDataSelector : SelectorBase<SKILL_DATA, SelectorOption>
{
	/// <summary>
	/// Returns the first entry with a matching ID, or null (also when no data provider is set).
	/// </summary>
	public SKILL_DATA FindData(int skillID)
	{
		if (dataProvider == null)
		{
			return null;
		}
		foreach (SKILL_DATA item in (IEnumerable)dataProvider)
		{
			if (item != null && item.n_ID == skillID)
			{
				return item;
			}
		}
		return null;
	}
}

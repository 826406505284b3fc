/*
 * Displays one skill's name, description, rank and cost, or an empty state when no skill is set.
 * Assigning Data or CurrentSkillItem stores the skill and invalidates the view only when the skill
 * changes. Redraw then looks up the skill's tip row by SkillID and fills each optional field that
 * is assigned.
 */
using UnityEngine;

public class CardSkillController : AbstractItemRenderer
{
    public DNMText TitleField;
    public UILabel DetailField;
    public const int TEXT_EMPTY = 191;

    public NumberController rankNumber;
    public GameObject rankMark;
    public GameObject emptyMark;
    public UILabel skillCostField;

    private SkillItem currentSkillItem;

    public SkillItem CurrentSkillItem
    {
        get { return currentSkillItem; }
        set
        {
            // Reassigning the same skill skips the invalidate and so causes no redraw.
            if (currentSkillItem == value)
            {
                return;
            }

            currentSkillItem = value;
            Invalidate(false);
        }
    }

    public override object Data
    {
        get
        {
            return base.Data;
        }
        set
        {
            // A value that is not a SkillItem sets the skill to null, which Redraw shows as the
            // empty state.
            CurrentSkillItem = value as SkillItem;
            base.Data = value;
        }
    }

    protected override void Initialize()
    {
        Invalidate(false);
    }

    protected override void Redraw()
    {
        if (currentSkillItem != null)
        {
            SKILL_TIPS skillTip = Galnevia.Common.ConstDataReader.Instance.GetRow<SKILL_TIPS>(501, currentSkillItem.SkillID);

            if (skillTip != null)
            {
                TitleField.UpdateText(skillTip.s_NAME, currentSkillItem.Cost);

                if (DetailField != null)
                {
                    DetailField.text = skillTip.s_CONTENT;
                }
            }
            else
            {
                TitleField.UpdateText(DetailField != null ? DetailField.text : string.Empty, 0);

                if (DetailField != null)
                {
                    DetailField.text = ConstDataUtil.GetUIText(TEXT_EMPTY);
                }
            }

            if (rankMark != null)
            {
                NGUITools.SetActive(rankMark, true, false);
                // rankNumber is updated only when rankMark is assigned.
                rankNumber.Number = currentSkillItem.Rank;
            }

            if (emptyMark != null)
            {
                NGUITools.SetActive(emptyMark, false, false);
            }

            if (skillCostField != null)
            {
                // The cost text comes from a UI text template whose "$V1" placeholder is replaced
                // with the skill data's n_COST.
                skillCostField.text = ConstDataUtil.GetUIText(837).Replace("$V1", currentSkillItem.Data.n_COST.ToString());
            }
        }
        else
        {
            // The empty state clears the texts, hides the rank mark and shows the empty mark.
            TitleField.Clean();

            if (DetailField != null)
            {
                DetailField.text = string.Empty;
            }

			if (rankMark != null)
			{
				NGUITools.SetActive(rankMark, false);
			}

			if (emptyMark != null)
			{
				NGUITools.SetActive(emptyMark, true);
			}

            if (skillCostField != null)
            {
                skillCostField.text = string.Empty;
            }
        }
    }

    protected override void Destroy()
    {
    }
}

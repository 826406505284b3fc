/*
 * Shows the description text of the SkillItem bound to this list entry, or blank text when the
 * entry holds no skill.
 */
using DivinaMProtocol;

public class CardSkillItemRenderer2 : AbstractItemRenderer
{
    public ScrollingText AboutSkill;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Redraw()
    {
        SkillItem skillData = data as SkillItem;

        if (skillData == null)
        {
            AboutSkill.Text = string.Empty;
            return;
        }

        AboutSkill.Text = ConstDataUtil.GetSkillContent(skillData.SkillID);
    }
}

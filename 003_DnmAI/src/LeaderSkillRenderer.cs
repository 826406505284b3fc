/*
 * Renders one leader skill by ID. The name and description always come from ConstDataUtil, but the
 * rank icon appears only when SKILL_DATA has a row for the converted ID; without a row, the none
 * label shows instead.
 */
using UnityEngine;
using DivinaMProtocol;

public class LeaderSkillRenderer : UIComponent
{
    public UILabel labelSkillName;
    public UILabel labelSkillDesc;
    public UILabel labelNone;
    public UISprite spriteLeaderSkillIcon;
    private int iSkillID;
    public int SkillID
    {
        get { return iSkillID; }
        set
        {
            iSkillID = value;
            Invalidate(false); 
        }
    }

    protected override void Initialize ()
    {
        Invalidate(false);
    }

    protected override void Redraw ()
    {
        labelSkillName.text = ConstDataUtil.GetSkillName(iSkillID);
        labelSkillDesc.text = ConstDataUtil.GetSkillContent(iSkillID);
        // The table lookup uses FullToHalf(iSkillID), while the name and description lookups above
        // use the raw ID.
        SKILL_DATA skillInfo = ConstDataUtil.GetRowData<SKILL_DATA>(ConstDataTables.SKILL_DATA, ConstDataUtil.FullToHalf(iSkillID));
        if(skillInfo != null)
        {
            NGUITools.SetActive(labelNone.gameObject , false);
            NGUITools.SetActive(spriteLeaderSkillIcon.gameObject , true);
            spriteLeaderSkillIcon.spriteName = ConstDataUtil.GetIntensityIconNameWithBG(skillInfo.n_SKILL_RANG);

        }else{
            NGUITools.SetActive(labelNone.gameObject , true);
            NGUITools.SetActive(spriteLeaderSkillIcon.gameObject , false);
        }
    }

    protected override void Destroy ()
    {
    }
}

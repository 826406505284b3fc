/*
 * Renders one rival row from a RivalInfo. SetData stores the info and fills the level, name, grade
 * text and grade icons. When a leader card is present, it also fills the card level, active skill
 * class icon and portrait, and it picks the class background from the card's magic area. Clicking
 * the row sends OnClickRival with the stored RivalInfo up the hierarchy. The list controller then
 * calls ChangeColor on each row to mark which one is selected.
 */
using UnityEngine;
using Galnevia.Common;
using DivinaMProtocol.Common;
using DivinaMProtocol;

public class PVPRivalListItem : MonoBehaviour
{
    public UILabel labelLevel;					// 等级端口对象
    public UILabel labelPlayerName;				// 对战列表昵称端口对象
    public UILabel labelGrade;					// 积分端口对象
    public UILabel CardLv;        //队长卡Lv

    public UISprite spriteGrade;				//分级端口对象
    public UISprite spriteGradeBackground;		//分级背景

    public NumberIcon ClassBackgroundIcon;			//对战列表背景色  指向
    public UISprite ClassBackground;            //队长背景
    public UISprite Circle;                     //上边独嘎圈
    public DNMIcon iconLeader;					//卡片图标
    public UISprite SpriteActiveSkill;////主动技能图标显示
    public UISprite SpriteActiveSkillBackground;///主动技能背景图片

    private RivalInfo data;						//保存对战列表数据类

    public RivalInfo Data
    {
        get { return data; }
        set { data = value ; }
    }

    //存入数据
    public void SetData(RivalInfo info )
    {
        Data = info;

        // The player level is derived from the rival's exp, with 1 as the second argument to
        // GetPlayerLevel.
        int level = ConstDataUtil.GetPlayerLevel(info.exp, 1);
        labelLevel.text = ConstDataUtil.GetUIText(651, level);
        labelPlayerName.text = info.name;
        labelGrade.text = ModuleBase<PVPModule>.Instance.GetGradeName(info.score);
        
        //  队长Lv显示
        if (Data.leaderCard != null)
        {
            CardLv.text = ConstDataUtil.GetUIText(95,ConstDataUtil.GetCardLevel(Data.leaderCard.m_iEXP,Data.leaderCard.m_iRare));
        }
       
        //主动技能显示
        if (Data.leaderCard != null)
        {
            // The class icon name combines the leader card's role type, cast to byte and then
            // RoleType, with its magic area.
            SpriteActiveSkill.spriteName = ConstDataUtil.GetClassIconName((RoleType)(byte)ConstDataUtil.GetRoleType(Data.leaderCard.m_iCardID), ConstDataUtil.GetMagicArea(Data.leaderCard.m_iCardID));
        }
        
        spriteGrade.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconName(info.score);
        spriteGradeBackground.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconBackgroundName(info.score);

        //卡片头像显示
        if (info.leaderCard != null)
        {
            // Without a leader card, the level label, skill icon and portrait are left untouched.
            iconLeader.UpdateValue(info.leaderCard.m_iCardID, ConstDataUtil.GetCardTextureID(info.leaderCard.m_iCardID, info.leaderCard.m_iRare, false));
        }

        // 卡片背景色指向
        int iMagicArea = Data.leaderCard != null ? ConstDataUtil.GetMagicArea(Data.leaderCard.m_iCardID) : 0;
        int pos = 1;

        // Maps a single-bit magic area to its bit index by testing 1<<i for i from 0 to 5. For
        // example, area 8 is bit 3, which gives pos 4 and Number 3. Any other value, including 0
        // when there is no leader card, leaves pos at 1 and Number at 0.
        for (int i = 0; i < 6; ++i)
        {
            int iCell = (1 << i);
            if (iMagicArea == iCell)
            {
                pos = i + 1;
                break;
            }
        }

        ClassBackgroundIcon.Number = pos - 1;

    }

    //  点击对战列表的Item会向父类发送数据
    private void OnClick()
    {
        // DontRequireReceiver keeps the call from reporting an error when no ancestor handles
        // OnClickRival.
        SendMessageUpwards("OnClickRival", Data, SendMessageOptions.DontRequireReceiver);
    }

    //  改变颜色
    public void ChangeColor(bool IsSelect)
    {
        // A selected row is dimmed to dark grey (0.235), with sprites at half alpha. An unselected
        // row returns to white labels, mid-grey half-transparent sprites and a yellow card level.
        if (IsSelect)
        {
            labelLevel.color = new Color(0.235f, 0.235f, 0.235f, 1f);
            labelPlayerName.color = new Color(0.235f, 0.235f, 0.235f, 1f);
            labelGrade.color = new Color(0.235f, 0.235f, 0.235f, 1f);
            ClassBackground.color = new Color(0.235f, 0.235f, 0.235f, 0.5f);
            iconLeader.IconColor = new Color(0.235f, 0.235f, 0.235f, 1f);
            Circle.color = new Color(0.235f, 0.235f, 0.235f, 0.5f);
            spriteGrade.color = new Color(0.235f, 0.235f, 0.235f, 0.5f);
            spriteGradeBackground.color = new Color(0.235f, 0.235f, 0.235f, 0.5f);
            CardLv.color = new Color(0.235f, 0.235f, 0.235f, 1f);
            SpriteActiveSkill.color = new Color(0.235f, 0.235f, 0.235f, 0.5f);
            SpriteActiveSkillBackground.color = new Color(0.235f, 0.235f, 0.235f, 0.5f);
        }
        else 
        {
            labelLevel.color = new Color(1f, 1f, 1f, 1f);
            labelPlayerName.color = new Color(1f, 1f, 1f, 1f);
            labelGrade.color = new Color(1f, 1f, 1f, 1f);
            ClassBackground.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            iconLeader.IconColor = new Color(1f, 1f, 1f, 1f);
            Circle.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            spriteGrade.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            spriteGradeBackground.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            CardLv.color = new Color(1f, 1f, 0f, 1f);
            SpriteActiveSkill.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            SpriteActiveSkillBackground.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        }
  
    }
}

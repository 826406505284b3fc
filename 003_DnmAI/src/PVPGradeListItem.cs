/*
 * Fills one grade-reward row from a PVP_Rank achievement. It sets the reward icon and count, sets
 * the claim mark from the achievement status, and looks up the grade icon, background and name
 * from the PVP table row's n_RANKPOINT.
 */
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Common;

public class PVPGradeListItem : RewardListItem
{
    public GameObject objRewardIcon;

    public UISprite spriteGrade;
    public UISprite spriteGradeBackground;
    public UILabel labelGrade;

    public UILabel btnText;
    public UILabel labelRewardNum;

    public void SetData(ACHIEVEMENT data)
    {
        // Stored before the table lookup, so the row's claim click still carries the achievement
        // even when no PVP row is found and the rest stays at prefab defaults.
        parentData = data;
        PVP pvpTable = ConstDataUtil.GetRowData<PVP>(ConstDataUtil.HalfToFull(data.n_VALUE_1,20));
        if (pvpTable == null)
        {
            return;
        }
        //设置奖励
        SetRewardItem((ExchangeType)(byte)data.n_ITEMTYPE, data.n_QUANTITY, data.n_QUANTITY2);

        labelRewardNum.text = data.n_QUANTITY2.ToString();
        // The count shows n_QUANTITY2 by default. Item and DropTable show n_QUANTITY instead, and
        // Gold shows UI text 963 when n_QUANTITY is -1.
        switch ((ExchangeType)(byte)data.n_ITEMTYPE)
        {
            case ExchangeType.Item:
            case ExchangeType.DropTable:
                labelRewardNum.text = data.n_QUANTITY.ToString();
                break;
            case ExchangeType.Gold:
                labelRewardNum.text = data.n_QUANTITY == -1 ? ConstDataUtil.GetUIText(963) : data.n_QUANTITY.ToString();
                break;

        }
        //设置领奖
        AchievementUtility.AchievementStatus retrieveStatus = ModuleBase<AchievementModule>.Instance.GetAchievementStatus(data);
        SetRetrieveItem(retrieveStatus);
        //PVP段位
        spriteGrade.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconName(pvpTable.n_RANKPOINT);
        spriteGradeBackground.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconBackgroundName(pvpTable.n_RANKPOINT);
        labelGrade.text = ModuleBase<PVPModule>.Instance.GetGradeName(pvpTable.n_RANKPOINT);
        NGUITools.SetActive(objRewardIcon,true);

    }
}

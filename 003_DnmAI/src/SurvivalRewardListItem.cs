/*
 * One survival reward row. SetData fills the threshold label from the row's total number and sets
 * the reward through the base RewardListItem. It then shows the reached mark when the player's
 * survival points meet that threshold.
 */
using UnityEngine;

using DivinaMProtocol;
using DivinaMProtocol.Common;

public class SurvivalRewardListItem : RewardListItem
{
    public GameObject objRewardIcon;
    public UILabel rewardConditionLabel;
    public UISprite spriteReachMark;

    public void SetData(SURVIVE_GIFT data)
    {
        rewardConditionLabel.text = ConstDataUtil.GetUIText(434, data.n_TOTAL_NUMBER);
        SetRewardItem((ExchangeType)(byte)data.n_ITEM_TYPE, data.n_VALUE1, data.n_VALUE2);
        // The reward text is copied only when both the label and the message exist.
        if (labelReward != null && !string.IsNullOrEmpty(msgReward))
        {
            labelReward.text = msgReward;
        }
        SetRetrieveItem(AchievementUtility.AchievementStatus.Unknown);
        // Reached means points at or above the threshold, so 300 points against a threshold of 300
        // shows the mark.
        NGUITools.SetActive(spriteReachMark.gameObject, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.SurvivalPoint >= data.n_TOTAL_NUMBER);
        NGUITools.SetActive(objRewardIcon, true);
    }

}

/*
 * Fills one rank-reward row with a ranking range label and up to three reward slots. Callers first
 * set the range with a SetRangeNameData overload, which hides the claim mark and all three slot
 * icons, then call SetRewardData for each slot. A slot stays hidden when its reward type is 0 or
 * less. Slot 1 uses the inherited RewardListItem fields and sets msgReward, while slots 2 and 3
 * use their own fields and append to it, so the tooltip text is complete only when slot 1 is
 * filled first.
 */
using UnityEngine;
using System;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using Galnevia.Common;

public class PVPRankRewardListItem : RewardListItem
{
    public GameObject objRewardIcon;
    public GameObject objRewardIcon2;
    public GameObject objRewardIcon3;

    public UILabel labelRankingRange;
    public UILabel labelRewardNum;



    public UISprite spriteNormalReward2;
    public DNMIcon itemReward2;
    public UISprite spriteItemRewardBackGround2;
    public UISprite spriteFragment2;
    public UILabel labelRewardNum2;


    public UISprite spriteNormalReward3;
    public DNMIcon itemReward3;
    public UISprite spriteItemRewardBackGround3;
    public UISprite spriteFragment3;
    public UILabel labelRewardNum3;


    public void SetRangeNameData(int index)
    {
        //設定範囲
        PVP_RANK_REWARD_TIP tb = ConstDataReader.Instance.GetRow<PVP_RANK_REWARD_TIP>("PVP_RANK_REWARD_TIP", index);
        // If no tip row exists for the index, the range label keeps its previous text.
        if (tb != null)
        {
            labelRankingRange.text = tb.s_TIP;
        }
        //设置领奖
        SetRetrieveItem(AchievementUtility.AchievementStatus.Unknown);
        // Unknown is neither Ready nor Got, so SetRetrieveItem hides the claim mark and disables
        // its collider.
        NGUITools.SetActive(objRewardIcon, false);
        NGUITools.SetActive(objRewardIcon2, false);
        NGUITools.SetActive(objRewardIcon3, false);
    }

    public void SetRangeNameData(int up, int down)
    {
        if (up == down)
        {
            // UI text 1172 takes a single rank in $V1. Text 1173 takes a range with down in $V1
            // and up in $V2, so up 3 and down 10 give $V1 = 10 and $V2 = 3.
            string text = ConstDataUtil.GetUIText(1172);
            labelRankingRange.text = text.Replace("$V1", up.ToString());
        }
        else
        {
            string text = ConstDataUtil.GetUIText(1173);
            labelRankingRange.text = text.Replace("$V1", down.ToString()).Replace("$V2", up.ToString());
        }
        //设置领奖
        SetRetrieveItem(AchievementUtility.AchievementStatus.Unknown);
        NGUITools.SetActive(objRewardIcon, false);
        NGUITools.SetActive(objRewardIcon2, false);
        NGUITools.SetActive(objRewardIcon3, false);
    }

    public void SetRewardData(int rewardType, int param, int num, int index)
    {
        // Any index other than 1, 2 or 3 sets nothing.
        if(index == 1)
        {
            SetRewardData(rewardType, param, num);
        }
        else if(index == 2)
        {
            SetRewardData2(rewardType, param, num);
        }
        else if(index == 3)
        {
            SetRewardData3(rewardType, param, num);
        }
    }

    public void SetRewardData(int rewardType, int param, int num)
    {
        if(rewardType <= 0)
        {
            return;
        }

        NGUITools.SetActive(objRewardIcon, true);
        // The (byte) cast keeps only the low 8 bits of rewardType before it becomes an
        // ExchangeType, so 257 maps the same as 1.
        SetRewardItem((ExchangeType)(byte)rewardType, param, num);
        // All three slots use the same count rule: num by default, param for Item and DropTable,
        // and for Gold either param or UI text 963 when param is -1.
        labelRewardNum.text = num.ToString();
        switch ((ExchangeType)(byte)rewardType)
        {
            case ExchangeType.Item:
            case ExchangeType.DropTable:
                labelRewardNum.text = param.ToString();
                break;
            case ExchangeType.Gold:
                labelRewardNum.text = param == -1 ? ConstDataUtil.GetUIText(963) : param.ToString();
                break;

        }
    }

    public void SetRewardData2(int rewardType, int param, int num)
    {
        if (rewardType <= 0)
        {
            return;
        }

        // Slots 2 and 3 show their icons without touching the claim mark, which the range setters
        // already hid.
        NGUITools.SetActive(objRewardIcon2, true);
        SetRewardItem2((ExchangeType)(byte)rewardType, param, num);

    }
    public void SetRewardData3(int rewardType, int param, int num)
    {
        if (rewardType <= 0)
        {
            return;
        }

        NGUITools.SetActive(objRewardIcon3, true);
        SetRewardItem3((ExchangeType)(byte)rewardType, param, num);

    }

    public void SetRewardItem2(ExchangeType type, int param, int num)
    {
        DNMTools.RewardItemStruct rewardItemStruct = DNMTools.GetRewardItemStruct(type, param, num);
        // Icon and fragment handling match RewardListItem.SetRewardItem, but the normal sprite
        // name is set without the empty-name check or the width scaling done there.
        NGUITools.SetActive(itemReward2.gameObject, rewardItemStruct.IsItem);
        if (rewardItemStruct.IsItem)
        {
            itemReward2.Type = rewardItemStruct.itemIconType;
            itemReward2.UpdateValue(param);
        }
        NGUITools.SetActive(spriteNormalReward2.gameObject, !rewardItemStruct.IsItem);
        NGUITools.SetActive(spriteFragment2.gameObject, rewardItemStruct.IsFragment);
        spriteNormalReward2.spriteName = rewardItemStruct.normalRewardIconName;
        labelRewardNum2.text = num.ToString();
        switch (type)
        {
            case ExchangeType.Item:
            case ExchangeType.DropTable:
                labelRewardNum2.text = param.ToString();
                break;
            case ExchangeType.Gold:
                labelRewardNum2.text = param == -1 ? ConstDataUtil.GetUIText(963) : param.ToString();
                break;

        }
        // Appends after the description that slot 1 stored. If this ran before slot 1, the text
        // would start with the separator and would then be replaced when slot 1 sets msgReward.
        this.msgReward += "、";
        this.msgReward += rewardItemStruct.rewardDescribe;
    }
    public void SetRewardItem3(ExchangeType type, int param, int num)
    {
        DNMTools.RewardItemStruct rewardItemStruct = DNMTools.GetRewardItemStruct(type, param, num);
        NGUITools.SetActive(itemReward3.gameObject, rewardItemStruct.IsItem);
        if (rewardItemStruct.IsItem)
        {
            itemReward3.Type = rewardItemStruct.itemIconType;
            itemReward3.UpdateValue(param);
        }
        NGUITools.SetActive(spriteNormalReward3.gameObject, !rewardItemStruct.IsItem);
        NGUITools.SetActive(spriteFragment3.gameObject, rewardItemStruct.IsFragment);
        spriteNormalReward3.spriteName = rewardItemStruct.normalRewardIconName;
        labelRewardNum3.text = num.ToString();
        switch (type)
        {
            case ExchangeType.Item:
            case ExchangeType.DropTable:
                labelRewardNum3.text = param.ToString();
                break;
            case ExchangeType.Gold:
                labelRewardNum3.text = param == -1 ? ConstDataUtil.GetUIText(963) : param.ToString();
                break;

        }
        this.msgReward += "、";
        this.msgReward += rewardItemStruct.rewardDescribe;
    }
}

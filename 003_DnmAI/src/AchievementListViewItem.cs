/*
 * Draws one achievement row: the reward icon, a claim mark, the name, and either a cleared sprite
 * or a progress label and slider. Redraw reads the status once and stores it in achievementStatus,
 * which OnClick checks later, so a click uses the status from the last redraw. Clicking a Ready
 * row sends "RetrieveReward" up the hierarchy with the row's data.
 */
using UnityEngine;
using DivinaMProtocol.Common;
using DivinaMProtocol;

public class AchievementListViewItem : AbstractItemRenderer
{
    public UILabel labelName;
    public UILabel labelCondition;
    public UISlider progressSlider;
    public UISprite clearSprite;
    public UISprite spriteNormalReward;
    public DNMIcon itemReward;
    public UISprite spriteRetrieveMark; //領取標記
    public UILabel labelReward;
    public UISprite spriteFragment;//碎片sprite
    public ACHIEVEMENT achievement;
    /// <summary>
    /// Starts as Unfit, so a row that was never redrawn ignores clicks.
    /// </summary>
    private AchievementUtility.AchievementStatus achievementStatus = AchievementUtility.AchievementStatus.Unfit;
    
    public override object Data
    {
        set
        {
            // The as cast leaves achievement null for any other type, and Redraw then draws
            // nothing.
            achievement = value as ACHIEVEMENT;
            base.Data = achievement;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Initialize()
    {
        Invalidate(false);
    }

    /// <summary>
    /// The reward and claim mark are set before the status branch, so they are drawn even when the
    /// Ready branch returns early.
    /// </summary>
    protected override void Redraw()
    {
        if (achievement == null) return;
        // 動態物品
        SetRewardItem((ExchangeType)achievement.n_ITEMTYPE, achievement.n_QUANTITY, achievement.n_QUANTITY2);

        // 設置領取標記
        achievementStatus = ModuleBase<AchievementModule>.Instance.GetAchievementStatus(achievement);
        SetRetrieveItem(achievementStatus);
        
        // 設置名字和條件
        labelName.text = ModuleBase<AchievementModule>.Instance.GetAchievementText(achievement.n_ID);
        // Ready rows hide the condition text and slider and show only the cleared sprite.
        if (achievementStatus == AchievementUtility.AchievementStatus.Ready)
        {
            labelCondition.text = "";
            labelCondition.gameObject.SetActive(false);
            progressSlider.gameObject.SetActive(false);
            clearSprite.gameObject.SetActive(true);
            return;
        }
        else
        {
            // This prefix stays as the text only when a listed type has a condition of 0.
            // Otherwise it is replaced by the "current / condition" text or cleared.
            string text = ConstDataUtil.GetUIText(281) + " : ";
            float progress = 0f;
            bool NoProgress = false;
            int current =0;
            int condition=0;
            switch ((AchievementType)achievement.n_CONDITION_TYPE)
            {
                case AchievementType.Login_Day:
                    current = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.AccumulateLogin;
                    condition = achievement.n_VALUE_1;
                    break;
                // TopUp progress is measured by VIPLevel against n_VALUE_1.
                case AchievementType.TopUp:
                    current = ModuleBase<PlayerDataModule>.Instance.VIPLevel;
                    condition = achievement.n_VALUE_1;
                    break;
                case AchievementType.Level:
                    current = ModuleBase<PlayerDataModule>.Instance.Level;
                    condition = achievement.n_VALUE_1;
                    break;
                case AchievementType.Invite_Number:
                    current = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.InvitedNumber;
                    condition = achievement.n_VALUE_1;
                    break;
                case AchievementType.Invite_Highest:
                    current = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.HighestInviter;
                    condition = achievement.n_VALUE_1;
                    break;
                case AchievementType.Survival_TotalWins:
                    current = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.SurvivalWins;
                    condition = achievement.n_VALUE_1;
                    break;
                case AchievementType.CoordinationLevel:
                    current = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationLevel;
                    condition = achievement.n_VALUE_1;
                    break;
                case AchievementType.CoordinationKilled:
                    current = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationKilled;
                    condition = achievement.n_VALUE_1;
                    break;
                // Counter-based types compare the counter for n_COUNT_GROUP with n_COUNT instead
                // of n_VALUE_1.
                case AchievementType.UnLockBook_20:
                case AchievementType.UnLockMagicCircle_21:
                case AchievementType.UnLockSkill_22:
                case AchievementType.UnLockSuccessSkill_23:
                case AchievementType.UnLockSkillEffect_24:
                    current = ModuleBase<AchievementModule>.Instance.GetAchievementCountByCounterID(achievement.n_COUNT_GROUP);
                    condition = achievement.n_COUNT;
                    break;
                // For unlisted types the condition stays 0, so no text is shown and the slider is
                // hidden.
                default:
                    text = string.Empty;//非線性不顯示進度條
                    NoProgress = true;
                    break;
            }
            // The check on condition avoids dividing by zero. For example, 3 of 10 gives "3 / 10"
            // and 0.3. Progress is not capped here, so 12 of 10 gives 1.2.
            if (condition != 0)
            {
                text = string.Format("{0} / {1}", current, condition);
                progress = (float)current / condition;
            }

            labelCondition.text = text;
            progressSlider.value = progress;
            progressSlider.gameObject.SetActive(!NoProgress);
            labelCondition.gameObject.SetActive(true);
            clearSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The mark is shown only for Ready and Got, with a different sprite for each. Every other
    /// status hides it.
    /// </summary>
    public void SetRetrieveItem(AchievementUtility.AchievementStatus Status)
    {
        if (Status == AchievementUtility.AchievementStatus.Ready || Status == AchievementUtility.AchievementStatus.Got)
        {
            NGUITools.SetActive(spriteRetrieveMark.gameObject, true, false);
            if (Status == AchievementUtility.AchievementStatus.Got)
            {
                spriteRetrieveMark.spriteName = "U_SHARE_090";
            }
            else
            {
                spriteRetrieveMark.spriteName = "U_SHARE_025_FUN_04";
            }
        }
        else
        {
            NGUITools.SetActive(spriteRetrieveMark.gameObject, false, false);
        }
    }
    /// <summary>
    /// param is used both as the reward parameter and as the icon value, while num only reaches
    /// GetRewardItemStruct. The item icon and the normal sprite are shown one at a time, and the
    /// fragment overlay follows IsFragment on its own.
    /// </summary>
    public void SetRewardItem(ExchangeType type, int param, int num)
    {
        DNMTools.RewardItemStruct result = DNMTools.GetRewardItemStruct(type, param, num);

        // 物品物件
        NGUITools.SetActive(itemReward.gameObject, result.IsItem, false);
        if (result.IsItem)
        {
            itemReward.Type = result.itemIconType;
            itemReward.UpdateValue(param);
        }

        // 通常獎勵物件
        NGUITools.SetActive(spriteNormalReward.gameObject, !result.IsItem, false);
        NGUITools.SetActive(spriteFragment.gameObject, result.IsFragment, false);
        spriteNormalReward.spriteName = result.normalRewardIconName;
        spriteNormalReward.MakePixelPerfect();

        // 提示字
        labelReward.text = result.rewardDescribe;
    }

    private void OnClick()
    {
        if (data == null) return;
        // DontRequireReceiver means nothing fails if no ancestor handles RetrieveReward.
        if (achievementStatus == AchievementUtility.AchievementStatus.Ready)//可领取
        {
            SendMessageUpwards("RetrieveReward", data, SendMessageOptions.DontRequireReceiver);
        }
    }
}

/*
 * Renders one day of the attendance book: the reward icon, the day text and an achieved mark taken
 * from the achievement's status in AchievementModule. Setting Data stores the achievement, and
 * Redraw turns it into icon, text and status. PlayAchievementEffect runs the claim animation on
 * top, and clicks are passed on to the owning list view.
 */
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Common;

public class AttendanceBookRewardItemRenderer : AbstractItemRenderer
{
    [SerializeField]
    private DNMText dailyField;

    [SerializeField]
    private GameObject achievedMark;

    [SerializeField]
    private TweenEffect achieveEffect;

    [SerializeField]
    private ExchangeIcon rewardIcon;

    private ACHIEVEMENT achievementData;

    private AchievementUtility.AchievementStatus status;

    public override object Data
    {
        set
        {
            // Anything that is not an ACHIEVEMENT becomes null, and Redraw then clears the
            // renderer.
            this.achievementData = value as ACHIEVEMENT;
            base.Data = this.achievementData;
        }
    }

    public AchievementUtility.AchievementStatus Status
    {
        get
        {
            return this.status;
        }
    }

    protected override void Redraw()
    {
        // A running claim effect is stopped first, so a redraw never leaves a half-played
        // animation over new data.
        if (this.achieveEffect.IsRunning)
        {
            this.achieveEffect.Stop();
        }

        if (this.achievementData != null)
        {
            this.rewardIcon.Load((ExchangeType)this.achievementData.n_ITEMTYPE, this.achievementData.n_QUANTITY);
            this.dailyField.UpdateText(new object[] { this.achievementData.n_VALUE_2 });
            this.status = ModuleBase<AchievementModule>.Instance.GetAchievementStatus(this.achievementData);
            // The mark shows only while the reward is Ready to claim. Got and any other status
            // hide it.
            if (this.status == AchievementUtility.AchievementStatus.Got)
            {
                NGUITools.SetActive(this.achievedMark.gameObject, false);
            }
            else
            {
                this.achievedMark.SetActive(this.status == AchievementUtility.AchievementStatus.Ready);
            }
        }
        else
        {
            // With no data the status is Unknown and the icon, text and mark are cleared.
            this.status = AchievementUtility.AchievementStatus.Unknown;
            if(this.rewardIcon != null)
                this.rewardIcon.Unload();
            this.dailyField.Clean();
            NGUITools.SetActive(this.achievedMark.gameObject, false);
        }
    }

    public void PlayAchievementEffect(System.Action<IOperation> callback)
    {
        if (this.achieveEffect.IsRunning)
        {
            this.achieveEffect.Stop();
        }
        // The mark is forced on before the tween runs, so the effect plays over a visible mark
        // whatever the status was.
        this.achievedMark.gameObject.SetActive(true);

        this.achieveEffect.Execute(callback);
    }

    private void OnClick()
    {
        // Hands the renderer's data to the list view, which dispatches the item click.
        this.listView.DispatchItemClick(this.data);
    }
}

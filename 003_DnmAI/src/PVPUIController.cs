/*
 * Shows the player's own PVP standing. OnShow asks PVPModule to update the rival list and fills
 * the grade, win counts, score and score bar. It then builds the menu and starts a coroutine that
 * refreshes the recovery timer, the challenge point count and the schedule label every second. The
 * grade effect is created under tagFxContainer when the grade has an icon name, and destroyed when
 * it has none or in OnHideLater. OnApplicationPause starts the coroutine again on resume.
 */
using System;
using System.Collections;
using UnityEngine;

public class PVPUIController : UIViewContainer
{
    //---------------------------------------------------------------我的对战信息数据----------------------------------------------------------
    private const string TAG_FX_NAME = "U_MAIN_023_FX_03"; // 段位特效

    public UISprite spriteGrade;				//分级
    public UISprite spriteGradeBackground;	    //分级背景
    public UILabel labelGradeName;				// 当前段位
    public UILabel labelAccumulationWins;		// 对战数量
    public UILabel labelAccumulationWinsValue;	// 累计胜利数量
    public UILabel labelTodaysWins;				// 今日对战数量
    public UILabel labelTodaysWinsValue;		// 今日胜利数量
    public UILabel labelCurrentScore;			// 当前分数
    public UILabel labelRequireScore;			// 升级点数
    public UISlider sliderPVPScore;             // 等级条
    //---------------------------------------------------------------END----------------------------------------------------------

    public GameObject pvpMenuButtonGrid;		// 菜单
    public GameObject groupMenuButtonPrefab;    // 菜单Item

    public GameObject tagFxContainer;
    private GameObject tagFx;

    [SerializeField]
    private UILabel mRecoverTimerLabel;         // 挑战点恢复时间
    public UILabel challengePointLabel;         // 挑战点
    public UILabel PVPEndTimeLabel;             // 对战活动时间
    public int pvpConstDataID;                  // 判断对战是否开启

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(379);        //  竞技场
        }
    }

    protected override void OnShow(object info)
    {
        //  获取pvp活动还能不能开启
        ModuleBase<PVPModule>.Instance.UpdatePVPRivalList();// 挑战==匹配
        SetMyPVPData();
        CreateMenuButton();
        // pvpConstDataID is refreshed again every second by UpdatePVPScheduleTime.
        pvpConstDataID = ModuleBase<PVPModule>.Instance.IsPvpRuning();
        StartCoroutine(UpdatePVPPoint());
        UpdatePVPPoint();
    }

    protected override void OnHideLater()
    {
        if (tagFx != null)
        {
            NGUITools.Destroy(tagFx);
            tagFx = null;
        }
    }

    //  创建MenuButton
    private void CreateMenuButton()
    {
        if (pvpMenuButtonGrid == null)
        {
            return;
        }
        UIHelper.DestroyChild(pvpMenuButtonGrid);
        var listItem = NGUITools.AddChild(pvpMenuButtonGrid, groupMenuButtonPrefab).GetComponent<PVPMenuButtonItem>();
    }

    private void SetMyPVPData()
    {
        //  我的分数
        int score = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.score;

        //  显示段位的LocalName
        labelGradeName.text = ModuleBase<PVPModule>.Instance.GetGradeName(score);

        //  获取段位Icon的name
        var pvpGradeIcon = ModuleBase<PVPModule>.Instance.GetGradeIconName(score);

        //显示级别图片icon
        spriteGrade.spriteName = pvpGradeIcon;

        //显示级别图片的背景icon
        spriteGradeBackground.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconBackgroundName(score);

        //显示对战数量TextName
        labelAccumulationWins.text = ConstDataUtil.GetUIText(381, "");

        //显示对战数量数值
        labelAccumulationWinsValue.text = ConstDataUtil.GetUIText(808, ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.TotalWin.ToString());

        //显示今日胜利TextName
        labelTodaysWins.text = ConstDataUtil.GetUIText(382, "");

        //显示今日胜利数值
        labelTodaysWinsValue.text = ConstDataUtil.GetUIText(808, ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.DailyWin.ToString());

        //当前分数
        labelCurrentScore.text = ConstDataUtil.GetUIText(383, ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.score.ToString());

        //升级分数
        int requireScore = ModuleBase<PVPModule>.Instance.GetPVPNextRankScore();
        // Points still needed are the next rank score minus the current score, clamped at zero.
        // For example, a next score of 1500 with a current score of 1620 shows 0.
        int diffScore = requireScore - score;
        diffScore = Math.Max(0, diffScore);
        labelRequireScore.text = ConstDataUtil.GetUIText(384, diffScore.ToString());

        //通过比例确定进度
        int preRankScore = ModuleBase<PVPModule>.Instance.GetPVPPreRankScore();        //前一个积分点
        // The bar shows progress within the current band, (score - previous) / (next - previous).
        // For example, previous 1000, next 1500 and score 1200 give 0.4. A band width of zero or
        // less fills the bar.
        int minus = requireScore - preRankScore;                                        //升级差
        int dayMinus = score - preRankScore;                                            //当前积分点和前一个积分点差
        if (minus <= 0)
        {
            sliderPVPScore.value = 1;
        }
        else
        {
            sliderPVPScore.value = (float)dayMinus / (float)minus;
        }
        
        //段位特效显示
        if (!string.IsNullOrEmpty(pvpGradeIcon))
        {
            // Only a missing effect is created, so repeated shows without a hide do not stack
            // effects.
            if (tagFx == null)
            {
                GameObject prefab = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(TAG_FX_NAME));
                if (prefab != null)
                {
                    tagFx = NGUITools.AddChild(tagFxContainer, prefab);
                }
            }
        }
        else
        {
            if (tagFx != null)
            {
                NGUITools.Destroy(tagFx);
                tagFx = null;
            }
        }
    }

    private void OnApplicationPause(bool isPause)
    {
        //听说在安卓上有这个问题
        if (!isPause)
        {
            // On resume the coroutine is stopped and started again so the labels keep ticking.
            StopCoroutine("UpdatePVPPoint");
            StartCoroutine(UpdatePVPPoint());
        }
    }

    //  PvP积分时间
    private void UpdateRecoverTimerLabel()
    {
        // 挑战点上限则不显示计时 默认不显示文本
        if (ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint >= ConstDataUtil.GetIVariable("PVP_NUMBER"))
        {
            // At or above PVP_NUMBER points there is nothing to recover, so the timer text is
            // blank.
            mRecoverTimerLabel.text = string.Empty;
            // Otherwise the next recovery is challengeUpdateTime plus PVP_POINTRESTORE seconds,
            // added as ticks (10,000,000 per second) to StandardTime. Its gap from ServerTime.Date
            // is printed as zero-padded Hours:Minutes:Seconds of the span.
            return;
        }

        // 距离最近挑战点恢复的剩余时间
        int updateTime = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengeUpdateTime;
        // 转换为Unix时间戳
        int nextTime = updateTime + ConstDataUtil.GetIVariable("PVP_POINTRESTORE");
        // 转换为标准时间
        DateTime next = new DateTime(ServerTime.StandardTime.Ticks + nextTime * 10000000L);
        // 距离默认的24时差
        TimeSpan span = next.Subtract(ServerTime.Date);
        // 显示右侧计时
        mRecoverTimerLabel.text = span.Hours.ToString().PadLeft(2, '0')
            + ":" + span.Minutes.ToString().PadLeft(2, '0')
            + ":" + span.Seconds.ToString().PadLeft(2, '0');
    }

    /// <summary>
    /// The loop runs for as long as the coroutine lives. WaitForSeconds uses scaled time, so
    /// refreshes pause while Time.timeScale is 0.
    /// </summary>
    IEnumerator UpdatePVPPoint()
    {
        while (true)
        {
            UpdateRecoverTimerLabel();
            challengePointLabel.text = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint.ToString();
            //更新PVP活动时间
            UpdatePVPScheduleTime();
            yield return new WaitForSeconds(1);
        }
    }

    private void UpdatePVPScheduleTime()
    {

        // 有上次活动的时间数值做初始化
        int month = 0;
        int day = 0;
        int hour = 0;
        int minute = 0;
        // second is not an out parameter of ConstDataTimeToRealDay, so it stays 0 and prints as
        // "00". month is filled but not displayed.
        int second = 0;
        // 活动开启中
        pvpConstDataID = ModuleBase<PVPModule>.Instance.IsPvpRuning();
        // IsPvpRuning returning 0 means no schedule is running. Any other value is used as the
        // PVP_SCHEDULE row ID whose end time is shown.
        if (pvpConstDataID == 0)
        {
            // 返回非活动状态，取得下一个活动时间
            var pvpSchedule = ModuleBase<PVPModule>.Instance.FindNextPvpSchedule();

            if (pvpSchedule != null)
            {
                //  找到下一场对战的时间并且显示出来(注意 对战的数据不像Activity那样 
                DivinaMProtocol.Common.ActivityMethod.ConstDataTimeToRealDay(Convert.ToInt32(pvpSchedule.s_START_TIME), out month, out day, out hour, out minute);
                // Text 1224 receives the day, the hour, and the zero-padded minute and second of
                // the next start.
                PVPEndTimeLabel.text = ConstDataUtil.GetUIText(1224, day, hour, minute.ToString().PadLeft(2, '0'), second.ToString().PadLeft(2, '0'));
            }
            else
            {
                // 无活动
                PVPEndTimeLabel.text = ConstDataUtil.GetUIText(1000);
            }

        }
        else
        {
            // 获取PVP活动信息
            PVP_SCHEDULE pvpSchedule = ConstDataUtil.GetRowData<PVP_SCHEDULE>(ConstDataTables.PVP_SCHEDULE, pvpConstDataID);
            // 计算PVP活动结束时间
            DivinaMProtocol.Common.ActivityMethod.ConstDataTimeToRealDay(Convert.ToInt32(pvpSchedule.s_END_TIME), out month, out day, out hour, out minute);
            // 显示PVP活动结束时间
            PVPEndTimeLabel.text = ConstDataUtil.GetUIText(949, day, hour, minute.ToString().PadLeft(2, '0'), second.ToString().PadLeft(2, '0'));
        }
    }
}

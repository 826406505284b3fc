/*
 * Shows the activity quest window. It groups the activity list held by ActivityQuestModule by
 * activity type, one tab per type, and shows the first tab's content. For each type it switches
 * which panel group is visible and what the title bar and header labels say. OnShowLater builds
 * the daily progress bar's step marks once, redraws the UI, and hooks the reward colliders and the
 * module's list-change event; OnHide unhooks both, so the two calls must stay paired. The daily
 * tab reads activity points and four activity achievements from AchievementModule. Clicking one of
 * the four reward slots sends a claim request, and the reply redraws those slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.ActivityQuest;

public class ActivityQuestController : UIViewContainer
{
    public UIItemList ItemListQuestType;
    public UIItemList ItemListQuestContent;
    public GameObject GroupOtherActivity;

    public UILabel LabelTitle1;
    public UILabel LabelTitle2;
    public UILabel LabelTitle3;

    public GameObject GroupDailyQuest;
    public UIItemList ItemListActivityIcon;
    public UISlider SliderActivityProgress;
    public GameObject ActivityStepMark;
    public GameObject ActivityStepList;
    /// <summary>
    /// These five lists run in parallel, one entry per reward slot. UpdateActivityRewardButton and
    /// OnActivityRewardClick index them by an achievement's position in
    /// GetSpecifyAchievement(AchievementType.Activity), so each list needs at least four entries,
    /// in the same slot order.
    /// </summary>
    public List<BoxCollider> ActivityRewardColliderList;
    public List<UITextureLoader> ActivityRewardBackgroundList;
    public List<UISprite> ActivityRewardFinishList;
    public List<UILabel> ActivityRewardLabelList;
    public List<UILabel> ActivityRewardNumLabelList;

    public UIItemList ItemListAttendanceBookIcon;
    public GameObject GroupAttendanceBook;
    public UIButton rewardBtn;

    public GameObject GroupMonthService;
    public UILabel MonthServiceTitle1;
    public UILabel MonthServiceTitle2;
    public UILabel MonthServiceTitle3;
    private int MonthServiceResDays = 0;
    public MonthServiceRewardItemRenderer MonthServiceItem;
    // reward detail view
    public UIView rewardDetailView;

    /// <summary>
    /// Set at the end of the first OnShowLater. It stops the step marks from being added again on
    /// later shows, because the marks are added as children and nothing here removes them.
    /// </summary>
    private bool _initial = false;

    void Update()
    {

    }

    /// <summary>
    /// Uses UI text 1096, the same text UpdateText puts on the title bar for the ACHIEVEMENT type.
    /// </summary>
    public override string Title { get { return ConstDataUtil.GetUIText(1096); } }

    protected override void Awake()
    {
        // Hides the detail view before base.Awake runs, so the window starts without it.
        rewardDetailView.gameObject.SetActive(false);

        base.Awake();
    }

    protected override void OnShowLater()
    {
        if (!_initial)
        {
            // Width of the slider's foreground in pixels. A mark sits at its point value divided
            // by 100, times this width; for example, n_VALUE_1 = 40 with width 500 gives x = 0.4 ×
            // 500 = 200.
            int width = SliderActivityProgress.foregroundWidget.width;

            // The first mark is added by hand at x = 0 with value 0, marking the start of the bar,
            // before the marks read from achievements.
            GameObject markObject = NGUITools.AddChild(ActivityStepList, ActivityStepMark);
            if (markObject != null)
            {
                ActivityStepMarkController markController = markObject.GetComponent<ActivityStepMarkController>();
                if (markController != null)
                {
                    markController.transform.localPosition = new Vector3(0 * width, -3.8f, 0);
                    markController.Show(0);
                }
            }
            // Adds one mark per ActivityReward achievement at its point value. A value of 100
            // means the full bar, the same scale as the slider value in UpdateQuestContent (points
            // / 100). Any clone missing its controller is skipped.
            List<ACHIEVEMENT> achievementList = ModuleBase<AchievementModule>.Instance.GetAchievemetByDisplayType(DisplayType.ActivityReward);
            foreach (ACHIEVEMENT achievement in achievementList)
            {
                GameObject obj = NGUITools.AddChild(ActivityStepList, ActivityStepMark);
                if (obj == null) continue;

                ActivityStepMarkController asmController = obj.GetComponent<ActivityStepMarkController>();
                if (asmController == null) continue;

                asmController.transform.localPosition = new Vector3((achievement.n_VALUE_1 / 100f) * width, -3.8f, 0);
                asmController.Show(achievement.n_VALUE_1);
            }
        }

        // Runs on every show, not only the first, so tabs and reward backgrounds always reflect
        // the module's current list.
        UpdateUI();

        // Each show adds these click handlers again and OnHide removes them, so every show needs a
        // matching hide or a click would fire the handler more than once.
        foreach (var stepController in ActivityRewardColliderList)
        {
            UIEventListener.Get(stepController.gameObject).onClick += OnActivityRewardClick;
        }

        // After this, a refetch or removal in ActivityQuestModule redraws the window through
        // ActivityQuestListChangeHandler.
        ModuleBase<ActivityQuestModule>.Instance.OnActivityQuestListChange += ActivityQuestListChangeHandler;

        _initial = true;
    }

    protected override void OnHide()
    {
        // Drops the tab data while hidden; UpdateUI sets it again on the next show.
        ItemListQuestType.DataProvider = null;
        // unregister events
        ModuleBase<ActivityQuestModule>.Instance.OnActivityQuestListChange -= ActivityQuestListChangeHandler;

        foreach (var stepController in ActivityRewardColliderList)
        {
            UIEventListener.Get(stepController.gameObject).onClick -= OnActivityRewardClick;
        }
    }

    private void ActivityQuestListChangeHandler()
    {
        UpdateUI();
    }

    /// <summary>
    /// Buckets ActivityList by ActivityType, keeping the order in which each type first appears.
    /// For example, [DAILY a, ONCE b, DAILY c] gives [[a, c], [b]]. It then resets CurrentFocus to
    /// the first bucket and shows that bucket, so every refresh returns the window to the first
    /// tab. Last, it loads backgrounds for up to four Activity achievements.
    /// </summary>
    private void UpdateUI()
    {
        List<List<ActivityQuestData>> QuestTypes = new List<List<ActivityQuestData>>();

        foreach (var activity in ModuleBase<ActivityQuestModule>.Instance.ActivityList)
        {
            if (activity == null) continue;

            // A bucket is identified by its first element's type. Buckets are created with one
            // element, so x[0] always exists.
            List<ActivityQuestData> group = QuestTypes.Find((List<ActivityQuestData> x) =>
            {
                return x[0].ActivityType == activity.ActivityType;
            });
            if (group == null)
            {
                group = new List<ActivityQuestData>();
                group.Add(activity);
                QuestTypes.Add(group);
            }
            else
            {
                group.Add(activity);
            }
        }

        // With no activities, CurrentFocus and the content panels keep whatever they showed
        // before.
        if (QuestTypes.Count > 0)
        {
            ModuleBase<ActivityQuestModule>.Instance.CurrentFocus = QuestTypes[0][0].ActivityType;
            UpdateQuestContent(QuestTypes[0]);
        }

        // Reassigning the tab data and forcing invalidate, refresh and a dirty panel redraws the
        // tabs against the new buckets and focus.
        ItemListQuestType.DataProvider = QuestTypes;
        ItemListQuestType.Invalidate(true);
        ItemListQuestType.Refresh(true);
        ItemListQuestType.Panel.SetDirty();

        List<ACHIEVEMENT> activityAchievementList = ModuleBase<AchievementModule>.Instance.GetSpecifyAchievement(AchievementType.Activity);
        // Sorted ascending by n_VALUE_1, so background slot 0 gets the achievement with the lowest
        // value.
        activityAchievementList.Sort((ACHIEVEMENT x, ACHIEVEMENT y) =>
        {
            return x.n_VALUE_1.CompareTo(y.n_VALUE_1);
        });
        int i = 0;
        foreach (ACHIEVEMENT ach in activityAchievementList)
        {
            // Only four reward slots exist, so any further achievements are ignored.
            if (i >= 4)
            {
                break;
            }

            // Item types 4, 2, 3 and 5 each pick their own texture; any other type passes an empty
            // string to Load.
            string rewardBackground = string.Empty;
            if (ach.n_ITEMTYPE == 4)
            {
                rewardBackground = AssetHelper.GetTexture("U_MAIN_052_03_01");
            }
            else if (ach.n_ITEMTYPE == 2)
            {
                rewardBackground = AssetHelper.GetTexture("U_MAIN_052_03_02");
            }
            else if (ach.n_ITEMTYPE == 3)
            {
                rewardBackground = AssetHelper.GetTexture("U_MAIN_052_03_03");
            }
            else if (ach.n_ITEMTYPE == 5)
            {
                rewardBackground = AssetHelper.GetTexture("U_MAIN_052_03_04");
            }

            ActivityRewardBackgroundList[i].Load(rewardBackground);

            ++i;
        }
    }

    /// <summary>
    /// Takes one tab's bucket, the same List&lt;ActivityQuestData&gt; built in UpdateUI. Anything
    /// else is logged and ignored. It moves CurrentFocus to that bucket's type, redraws the tab
    /// list, then shows the bucket's content.
    /// </summary>
    void OnQuestTypeClick(object data)
    {
        if (data == null || data is List<ActivityQuestData> == false)
        {
            Debug.Log("OnQuestTypeClick has no data information.");
            return;
        }

        List<ActivityQuestData> questData = data as List<ActivityQuestData>;
        ModuleBase<ActivityQuestModule>.Instance.CurrentFocus = questData[0].ActivityType;
        ItemListQuestType.Invalidate(true);
        ItemListQuestType.Refresh(true);

        UpdateQuestContent(questData);
    }

    /// <summary>
    /// Hides all four panel groups, shows the one that fits the bucket's type, fills its list, and
    /// finally updates the title texts. A null or empty bucket returns before anything is hidden,
    /// so the current view stays as it is.
    /// </summary>
    void UpdateQuestContent(List<ActivityQuestData> data)
    {
        if (data == null || data.Count <= 0)
        {
            return;
        }

        NGUITools.SetActive(GroupOtherActivity, false);
        NGUITools.SetActive(GroupDailyQuest, false);
        NGUITools.SetActive(GroupAttendanceBook, false);
        NGUITools.SetActive(GroupMonthService, false);

        switch (data[0].ActivityType)
        {
            // These three types list the Activity achievements of the first activity's
            // AchievementGroup, one row per distinct n_COUNT. For example, n_COUNT values 1, 1, 3
            // give two rows, with two achievements and one. Every row points at data[0].
            case ActivityQuestData.ActivityQuestType.ACHIEVEMENT:
            case ActivityQuestData.ActivityQuestType.SALE_ACHIEVEMENT:
            case ActivityQuestData.ActivityQuestType.PURCHASE:
                ItemListQuestContent.DataProvider = null;
                List<ACHIEVEMENT> achievementList = ModuleBase<AchievementModule>.Instance.GetSpecifyAchievement(AchievementType.Activity, data[0].AchievementGroup);
                if (achievementList != null && achievementList.Count > 0)
                {
                    NGUITools.SetActive(GroupOtherActivity, true);
                    List<List<ACHIEVEMENT>> groupList = new List<List<ACHIEVEMENT>>();
                    foreach (var achievement in achievementList)
                    {
                        if (achievement == null) continue;

                        List<ACHIEVEMENT> group = groupList.Find((List<ACHIEVEMENT> x) =>
                        {
                            return x[0].n_COUNT == achievement.n_COUNT;
                        });
                        if (group != null)
                        {
                            group.Add(achievement);
                        }
                        else
                        {
                            List<ACHIEVEMENT> newGroup = new List<ACHIEVEMENT>();
                            newGroup.Add(achievement);
                            groupList.Add(newGroup);
                        }
                    }

                    List<ActivityQuestQuestContentItem.UIData> itemUIDataList = new List<ActivityQuestQuestContentItem.UIData>();
                    foreach (var group in groupList)
                    {
                        if (group == null) continue;

                        ActivityQuestQuestContentItem.UIData itemUIData = new ActivityQuestQuestContentItem.UIData();
                        itemUIData.AchievementList = group;
                        itemUIData.Activity = data[0];
                        itemUIDataList.Add(itemUIData);
                    }


                    ItemListQuestContent.DataProvider = itemUIDataList;
                }
                else
                {
                    ItemListQuestContent.DataProvider = null;
                }

                // Only SALE_ACHIEVEMENT locks the list against dragging; the other two types
                // shared by this case allow it.
                if (data[0].ActivityType == ActivityQuestData.ActivityQuestType.SALE_ACHIEVEMENT)
                {
                    ItemListQuestContent.IsDragable = false;
                }
                else
                {
                    ItemListQuestContent.IsDragable = true;
                }

                ItemListQuestContent.Invalidate(true);
                ItemListQuestContent.MoveToTop(false);
                break;
            // ONCE builds one row per activity in the bucket, each holding that activity's own
            // AchievementGroup achievements. Activities with no achievements get no row, but the
            // group is shown even if no rows remain.
            case ActivityQuestData.ActivityQuestType.ONCE:
                ItemListQuestContent.DataProvider = null;

                NGUITools.SetActive(GroupOtherActivity, true);
                List<ActivityQuestQuestContentItem.UIData> newbieItemUIDataList = new List<ActivityQuestQuestContentItem.UIData>();
                foreach (var achievement in data)
                {
                    if (achievement == null) continue;

                    List<ACHIEVEMENT> newbieAchievementList = ModuleBase<AchievementModule>.Instance.GetSpecifyAchievement(achievement.AchievementGroup);
                    if (newbieAchievementList == null || newbieAchievementList.Count <= 0)
                    {
                        continue;
                    }

                    ActivityQuestQuestContentItem.UIData itemUIData = new ActivityQuestQuestContentItem.UIData();
                    itemUIData.AchievementList = newbieAchievementList;
                    itemUIData.Activity = achievement;
                    newbieItemUIDataList.Add(itemUIData);
                }
                ItemListQuestContent.DataProvider = newbieItemUIDataList;
                ItemListQuestContent.IsDragable = true;
                ItemListQuestContent.Invalidate(true);
                ItemListQuestContent.MoveToTop(false);
                break;
            // DAILY leaves the quest content list alone. It fills the icon list with ActivityItem
            // achievements and sets the slider to points / 100; for example, 65 points gives 0.65.
            case ActivityQuestData.ActivityQuestType.DAILY:
                NGUITools.SetActive(GroupDailyQuest, true);

                List<ACHIEVEMENT> activityAchievementList = ModuleBase<AchievementModule>.Instance.GetAchievemetByDisplayType(DisplayType.ActivityItem);
                ItemListActivityIcon.DataProvider = activityAchievementList;
                ItemListActivityIcon.Invalidate(true);
                ItemListActivityIcon.MoveToTop(false);
                ItemListActivityIcon.IsDragable = false;
                SliderActivityProgress.value = ModuleBase<AchievementModule>.Instance.GetActivityPoint() / 100f;

                // Redraws the four reward slots from the current achievement statuses.
                UpdateActivityRewardButton();
                break;
            // PROCESS reads every ActivityLevel achievement, not one group. It makes one row per
            // distinct n_VALUE_1, and each row points at data[0].
            case ActivityQuestData.ActivityQuestType.PROCESS:
                ItemListQuestContent.DataProvider = null;

                List<ACHIEVEMENT> levelAchievementList = ModuleBase<AchievementModule>.Instance.GetAchievemetByDisplayType(DisplayType.ActivityLevel);
                if (levelAchievementList != null && levelAchievementList.Count > 0)
                {
                    NGUITools.SetActive(GroupOtherActivity, true);
                    List<List<ACHIEVEMENT>> groupList = new List<List<ACHIEVEMENT>>();
                    foreach (var achievement in levelAchievementList)
                    {
                        if (achievement == null) continue;

                        List<ACHIEVEMENT> group = groupList.Find((List<ACHIEVEMENT> x) =>
                        {
                            return x[0].n_VALUE_1 == achievement.n_VALUE_1;
                        });
                        if (group != null)
                        {
                            group.Add(achievement);
                        }
                        else
                        {
                            List<ACHIEVEMENT> newGroup = new List<ACHIEVEMENT>();
                            newGroup.Add(achievement);
                            groupList.Add(newGroup);
                        }
                    }

                    List<ActivityQuestQuestContentItem.UIData> itemUIDataList = new List<ActivityQuestQuestContentItem.UIData>();
                    foreach (var group in groupList)
                    {
                        if (group == null) continue;

                        ActivityQuestQuestContentItem.UIData itemUIData = new ActivityQuestQuestContentItem.UIData();
                        itemUIData.AchievementList = group;
                        itemUIData.Activity = data[0];
                        itemUIDataList.Add(itemUIData);
                    }

                    ItemListQuestContent.DataProvider = itemUIDataList;
                }
                else
                {
                    ItemListQuestContent.DataProvider = null;
                }

                if (data[0].ActivityType == ActivityQuestData.ActivityQuestType.SALE_ACHIEVEMENT)
                {
                    ItemListQuestContent.IsDragable = false;
                }
                else
                {
                    ItemListQuestContent.IsDragable = true;
                }

                ItemListQuestContent.Invalidate(true);
                ItemListQuestContent.MoveToTop(false);
                break;
            // Unknown types clear the content list with every panel group hidden.
            default:
                ItemListQuestContent.DataProvider = null;
                ItemListQuestContent.Invalidate(true);
                break;
        }

        // Runs for every type, the default case included.
        UpdateText(data[0]);
    }

    /// <summary>
    /// Sets the title bar and the three header labels for the activity's type. If no title bar is
    /// found, nothing changes, labels included. DAILY sets only the title bar, so the labels keep
    /// their earlier text.
    /// </summary>
    private void UpdateText(ActivityQuestData data)
    {
        TitleBarController titleBar = Singleton<UIManager>.Instance.FindUI(UIName.Title) as TitleBarController;
        if (titleBar != null)
        {
            switch (data.ActivityType)
            {
                case ActivityQuestData.ActivityQuestType.ACHIEVEMENT:
                    {
                        titleBar.SetTitle(ConstDataUtil.GetUIText(1096));

                        // Begin and end times go through WorldModule.ConvertActivityDate. Text
                        // 1097 is filled with the month, day and hour of each.
                        DateTime beginDate = WorldModule.ConvertActivityDate(data.m_iBeginTime);
                        DateTime endDate = WorldModule.ConvertActivityDate(data.m_iEndTime);
                        LabelTitle1.text = ConstDataUtil.GetUIText(1097, beginDate.Month, beginDate.Day, beginDate.Hour, endDate.Month, endDate.Day, endDate.Hour);
                        LabelTitle2.text = ConstDataUtil.GetUIText(1098);

                        // Counts the counter of the first Activity achievement's n_COUNT_GROUP, or
                        // stays 0 if there are no such achievements.
                        int achievedCount = 0;
                        List<ACHIEVEMENT> achievementList = ModuleBase<AchievementModule>.Instance.GetSpecifyAchievement(AchievementType.Activity);
                        if (achievementList != null && achievementList.Count > 0)
                        {
                            achievedCount = ModuleBase<AchievementModule>.Instance.GetAchievementCountByCounterID(achievementList[0].n_COUNT_GROUP);
                        }
                        LabelTitle3.text = ConstDataUtil.GetUIText(1099, achievedCount);
                    }
                    break;
                case ActivityQuestData.ActivityQuestType.SALE_ACHIEVEMENT:
                    {
                        titleBar.SetTitle(ConstDataUtil.GetUIText(1102));

                        DateTime beginDate = WorldModule.ConvertActivityDate(data.m_iBeginTime);
                        DateTime endDate = WorldModule.ConvertActivityDate(data.m_iEndTime);
                        LabelTitle1.text = ConstDataUtil.GetUIText(1103, beginDate.Month, beginDate.Day, beginDate.Hour, endDate.Month, endDate.Day, endDate.Hour);
                        LabelTitle2.text = ConstDataUtil.GetUIText(1104);
                        LabelTitle3.text = string.Empty;
                    }
                    break;
                case ActivityQuestData.ActivityQuestType.ONCE:
                    {
                        titleBar.SetTitle(ConstDataUtil.GetUIText(1107));

                        LabelTitle1.text = ConstDataUtil.GetUIText(1108);
                        LabelTitle2.text = string.Empty;
                        LabelTitle3.text = string.Empty;
                    }
                    break;
                case ActivityQuestData.ActivityQuestType.DAILY:
                    {
                        titleBar.SetTitle(ConstDataUtil.GetUIText(1092));
                    }
                    break;
                case ActivityQuestData.ActivityQuestType.PURCHASE:
                    {
                        titleBar.SetTitle(ConstDataUtil.GetUIText(1142));
                        LabelTitle1.text = ConstDataUtil.GetUIText(1143);
                        LabelTitle2.text = string.Empty;
                        // PURCHASE uses the activity's own AchievementGroup as the counter ID.
                        int achievedCount = ModuleBase<AchievementModule>.Instance.GetAchievementCountByCounterID(data.AchievementGroup);
                        LabelTitle3.text = ConstDataUtil.GetUIText(1144, achievedCount);
                    }
                    break;
                case ActivityQuestData.ActivityQuestType.PROCESS:
                    {
                        titleBar.SetTitle(ConstDataUtil.GetUIText(1177));
                        LabelTitle1.text = ConstDataUtil.GetUIText(1178);
                        LabelTitle2.text = string.Empty;
                        // Shows the level derived from the player's Exp.
                        LabelTitle3.text = ConstDataUtil.GetUIText(1179, ConstDataUtil.GetPlayerLevel(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp));
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Needs exactly four Activity achievements; with any other count it logs and leaves the slots
    /// untouched. Slot i takes the i-th achievement. Got disables the collider, tints the
    /// background to half grey and shows the finish mark without labels. Ready enables the collider
    /// with the same tint and shows the labels and quantity. Any other status disables the
    /// collider, tints the background darker at 0.25 and shows the labels. Only Ready slots can be
    /// clicked.
    /// </summary>
    private void UpdateActivityRewardButton()
    {
        int activityPoint = ModuleBase<AchievementModule>.Instance.GetActivityPoint();
        List<ACHIEVEMENT> achievementList = ModuleBase<AchievementModule>.Instance.GetSpecifyAchievement(AchievementType.Activity);
        if (achievementList.Count != 4)
        {
            Debug.Log("活躍度的成就數量異常");
            return;
        }

        int i = 0;
        foreach (ACHIEVEMENT ach in achievementList)
        {
            AchievementUtility.AchievementStatus status = ModuleBase<AchievementModule>.Instance.GetAchievementStatus(ach);
            ActivityRewardLabelList[i].text = ModuleBase<AchievementModule>.Instance.GetAchievementText(ach.n_ID);
            if (status == AchievementUtility.AchievementStatus.Got)
            {
                ActivityRewardColliderList[i].enabled = false;
                UITexture tex = ActivityRewardBackgroundList[i].GetComponent<UITexture>();
                if (tex != null)
                {
                    tex.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                }
                NGUITools.SetActive(ActivityRewardFinishList[i].gameObject, true);
                NGUITools.SetActive(ActivityRewardLabelList[i].gameObject, false);
                NGUITools.SetActive(ActivityRewardNumLabelList[i].gameObject, false);
            }
            else if (status == AchievementUtility.AchievementStatus.Ready)
            {
                ActivityRewardColliderList[i].enabled = true;
                UITexture tex = ActivityRewardBackgroundList[i].GetComponent<UITexture>();
                if (tex != null)
                {
                    tex.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                }
                NGUITools.SetActive(ActivityRewardFinishList[i].gameObject, false);
                NGUITools.SetActive(ActivityRewardLabelList[i].gameObject, true);
                NGUITools.SetActive(ActivityRewardNumLabelList[i].gameObject, true);
                ActivityRewardNumLabelList[i].text = ach.n_QUANTITY.ToString();
            }
            else
            {
                ActivityRewardColliderList[i].enabled = false;
                UITexture tex = ActivityRewardBackgroundList[i].GetComponent<UITexture>();
                if (tex != null)
                {
                    tex.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
                }
                NGUITools.SetActive(ActivityRewardFinishList[i].gameObject, false);
                NGUITools.SetActive(ActivityRewardLabelList[i].gameObject, true);
                NGUITools.SetActive(ActivityRewardNumLabelList[i].gameObject, true);
                ActivityRewardNumLabelList[i].text = ach.n_QUANTITY.ToString();
            }

            ++i;
        }
    }

    /// <summary>
    /// Looks up the DAILY activity first, because the claim request needs its ActivityID. Without
    /// one it logs and stops.
    /// </summary>
    private void OnActivityRewardClick(GameObject go)
    {
        ActivityQuestData data = ModuleBase<ActivityQuestModule>.Instance.GetActivityQuestData(ActivityQuestData.ActivityQuestType.DAILY);
        if (data == null)
        {
            Debug.Log("活躍度的活動不存在");
            return;
        }

        int i = 0;
        // The slot index is the clicked object's position among the colliders; clicking the third
        // collider gives i = 2. If no collider matches, i ends equal to the collider count.
        foreach (var stepController in ActivityRewardColliderList)
        {
            if (stepController.gameObject == go)
            {
                break;
            }
            ++i;
        }

        List<ACHIEVEMENT> achievementList = ModuleBase<AchievementModule>.Instance.GetSpecifyAchievement(AchievementType.Activity);
        // Stops when the clicked object matched no collider or there are fewer achievements than
        // the index, so achievementList[i] stays in range.
        if (i >= achievementList.Count) return;

        List<int> achievementIDList = new List<int>();
        achievementIDList.Add(achievementList[i].n_ID);
        // Claims one achievement at a time. The reply is handled in OnActivityRewardRes.
        ModuleBase<ActivityQuestModule>.Instance.ReceiveReward(data.ActivityID, achievementIDList, OnActivityRewardRes);
    }

    /// <summary>
    /// Ignores the result and redraws the slots from AchievementModule's current statuses whatever
    /// the server answered.
    /// </summary>
    private void OnActivityRewardRes(Response_Result result, int activityID, List<int> achievementList)
    {
        UpdateActivityRewardButton();
    }
}

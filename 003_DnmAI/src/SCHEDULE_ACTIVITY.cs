/// <summary>
/// One row per scheduled activity; the Chinese field notes state the meaning of each column.
/// </summary>
public class SCHEDULE_ACTIVITY : Galnevia.Common.ConstDataRow<SCHEDULE_ACTIVITY>
{
    public int n_ID = 0 ;//活动ID
    public int n_ACTIVITY_TYPE = 0 ;//大活动种类
    public int n_GROUP = 0 ;//活动种类细分
    public int n_START_TYPE = 0 ;//符合活动须知星期
    public int n_STAGE_ID = 0 ;//关卡ID；0代表没有
    /// <summary>
    /// Day offsets within the week, counted from 0 at the start of the week; an activity held twice
    /// a week is entered as two values, such as 0 and 3.
    /// </summary>
    public int n_EACH_WEEK = 0 ;//每周开始为0；后面自己排序，全数值配置。(如此活动一周2次，填入0和3，代表每周的日曜日和水曜日的活动)
    public string s_BEGIN_TIME ;//每日开始时间
    public string s_END_TIME ;//每日结束时间
    public int n_PUSH = 0 ;//每周活动开始前几小时推送邮件
    public int n_BANNER_TYPE = 0 ;//0 不存在 1存在
    public int n_DEPOSIT = 0 ;//0 不存在 1存在
    public string s_TC_VER ;//TC版本号
    public string s_JP_VER ;//JP版本号
    public string s_CN_VER ;//CN版本号
}

/// <summary>
/// Row holding an activity title type id, its title and category name.
/// </summary>
public class SCHEDULE_ACTIVITY_NAME : Galnevia.Common.ConstDataRow<SCHEDULE_ACTIVITY_NAME>
{
    public int n_ID = 0 ;//活动タイトル类型
    public string s_NAME ;//活动タイトル
    public string s_TYPE_NAME ;//活动タイトル种类
}

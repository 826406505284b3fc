/// <summary>
/// Plain data holder for one area record, with public int and string fields and no behavior.
/// </summary>
public class CArea
{
    public int n_ID;
    public string s_STAGE_ID;
    public string s_AREA_NAME;
    public string s_WORD_XY;
    public int n_CONDITION_ID;
    public string s_CLEAR_REWARD;
    public int n_STORY_ID;
    public string s_CRITICAL_STORY;
    public string s_MODEL_ID;
}

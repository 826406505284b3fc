/// <summary>
/// Plain data holder for one stage record. Apart from the name string, every field is a public int,
/// including nine numbered scene fields. It has no methods, so any rules about these values, such
/// as ranges or how the numbered fields relate, live in the code that reads it.
/// </summary>
public class CStage
{
    public int n_ID;
    public string s_STAGE_NAME;
    public int n_TYPE;
    public int n_STAGE_NUM;
    public int n_COST;
    public int n_DAY_TIME;
    public int n_CONDITION_ID;
    public int n_LEVEL;
    public int n_SCENE_ID_1;
    public int n_SCENE_ID_2;
    public int n_SCENE_ID_3;
    public int n_SCENE_ID_4;
    public int n_SCENE_ID_5;
    public int n_SCENE_ID_6;
    public int n_SCENE_ID_7;
    public int n_SCENE_ID_8;
    public int n_SCENE_ID_9;
    public int n_SHOWGIRL_VALUE;
    public int n_BOX_ID;
    public int n_BOX_MAX;
    public int n_GEM_MOB_VALUE;
    public int n_GEM_MOB_ID;
    public int n_MONEY;
    public int n_EXP;
    public int n_FINAL_MONEY;
    public int n_DROP_ID;
    public int n_DROP_MAX;
    public int n_CARD_MAX;
    public int n_CHECK_TIME;
}

/// <summary>
/// Talent tree node placed by X/Y coordinates; the n_FRONT fields list prerequisite nodes.
/// </summary>
public class TALENT : Galnevia.Common.ConstDataRow<TALENT>
{
    public int n_ID = 0 ;
    public int n_TYPE = 0 ;//1.国王 2.教士 3.士官 4.仆从  5.信徒  6.异端
    public string s_ICON ;
    public int n_COORDINATE_X = 0 ;//天赋树坐标
    public int n_COORDINATE_Y = 0 ;//天赋树坐标
    public int n_FRONT_1 = 0 ;//L1为无，其他项同理
    public int n_FRONT_2 = 0 ;//L1为无，其他项同理
    public int n_FRONT_3 = 0 ;//L1为无，其他项同理
    public int n_FRONT_4 = 0 ;//L1为无，其他项同理
    public int n_FRONT_5 = 0 ;//L1为无，其他项同理
    public int n_FRONT_6 = 0 ;//L1为无，其他项同理
    public int n_EFFECT_ID = 0 ;//排列规则：左上起手臂部连接
}

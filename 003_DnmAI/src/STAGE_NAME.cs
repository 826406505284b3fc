/// <summary>
/// Row mapping a stage type name id to its display name.
/// </summary>
public class STAGE_NAME : Galnevia.Common.ConstDataRow<STAGE_NAME>
{
    public int n_ID = 0 ;//关卡类型名称类型
    public string s_NAME ;//类型名称
}

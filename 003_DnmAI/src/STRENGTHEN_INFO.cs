/// <summary>
/// Row for one strengthening step. It holds a group id, character level, strengthen level,
/// experience gained and maximum, HP, ATK and DEF increases each with an icon string, and a money
/// cost.
/// </summary>
public class STRENGTHEN_INFO : Galnevia.Common.ConstDataRow<STRENGTHEN_INFO>
{
    public int n_ID = 0 ;
    public int n_STRENGTHENGROUP = 0 ;//强化成长ID
    public int n_LV = 0 ;//角色等级
    public int n_STRENGTHENLV = 0 ;
    public int n_EXPERIENCE = 0 ;//取得强化经验
    public int n_EXPERIENCE_MAX = 0 ;
    public int n_STRENGTHE_HP = 0 ;//强化增值
    public string s_ICON_HP ;
    public int n_STRENGTHE_ATK = 0 ;
    public string s_ICON_ATK ;
    public int n_STRENGTHE_DEF = 0 ;
    public string s_ICON_DEF ;
    public int n_STRENGTHENMONEY = 0 ;//费用
}

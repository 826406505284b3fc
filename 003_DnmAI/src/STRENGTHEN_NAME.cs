/// <summary>
/// Row holding an id and three icon strings for HP, ATK and DEF.
/// </summary>
public class STRENGTHEN_NAME : Galnevia.Common.ConstDataRow<STRENGTHEN_NAME>
{
    public int n_ID = 0 ;
    public string s_ICON_HP ;
    public string s_ICON_ATK ;
    public string s_ICON_DEF ;
}

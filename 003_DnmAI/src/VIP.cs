/// <summary>
/// Row with a type and an icon string plus one integer column for each VIP level, from 0 through
/// 10, eleven columns in all.
/// </summary>
public class VIP : Galnevia.Common.ConstDataRow<VIP>
{
    public int n_ID = 0 ;
    public int n_TYPE = 0 ;
    public string s_VIP_ICON ;
    public int n_VIP0 = 0 ;
    public int n_VIP1 = 0 ;
    public int n_VIP2 = 0 ;
    public int n_VIP3 = 0 ;
    public int n_VIP4 = 0 ;
    public int n_VIP5 = 0 ;
    public int n_VIP6 = 0 ;
    public int n_VIP7 = 0 ;
    public int n_VIP8 = 0 ;
    public int n_VIP9 = 0 ;
    public int n_VIP10 = 0 ;
}

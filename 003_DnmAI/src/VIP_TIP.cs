/// <summary>
/// Row holding a VIP tip id, title and first content string.
/// </summary>
public class VIP_TIP : Galnevia.Common.ConstDataRow<VIP_TIP>
{
    public int n_ID = 0 ;
    public string s_VIP_TITLE ;
    public string s_VIP_CONTENT1 ;
}

/// <summary>
/// Row holding a talent tip id, its name and its tip text.
/// </summary>
public class TALENT_TIP : Galnevia.Common.ConstDataRow<TALENT_TIP>
{
    public int n_ID = 0 ;
    public string s_NAME ;
    public string s_TIP ;
}

/// <summary>
/// Row linking a group id and a variable id to a variable word string.
/// </summary>
public class TIP_VARIABLE : Galnevia.Common.ConstDataRow<TIP_VARIABLE>
{
    public int n_ID = 0 ;
    public int n_GROUP_ID = 0 ;
    public int n_VARIABLE_ID = 0 ;
    public string s_VARIABLE_WORD ;
}

/// <summary>
/// Row pairing an id with one text string entry.
/// </summary>
public class TEXT_FILTER : Galnevia.Common.ConstDataRow<TEXT_FILTER>
{
    public int n_ID = 0 ;
    public string s_TEXT ;
}

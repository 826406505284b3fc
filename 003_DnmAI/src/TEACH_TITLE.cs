/// <summary>
/// Row pairing an id with a title string.
/// </summary>
public class TEACH_TITLE : Galnevia.Common.ConstDataRow<TEACH_TITLE>
{
    public int n_ID = 0 ;//ID
    public string s_TITLE ;
}

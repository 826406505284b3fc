/// <summary>
/// Row pairing an id with a message text string.
/// </summary>
public class TEACH_MESSAGE : Galnevia.Common.ConstDataRow<TEACH_MESSAGE>
{
    public int n_ID = 0 ;//ID
    public string s_TEXT ;
}

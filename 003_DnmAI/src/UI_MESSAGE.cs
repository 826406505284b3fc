/// <summary>
/// Row pairing an id with a UI words string.
/// </summary>
public class UI_MESSAGE : Galnevia.Common.ConstDataRow<UI_MESSAGE>
{
    public int n_ID = 0 ;//ID
    public string s_UI_WORDS ;
}

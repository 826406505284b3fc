/*
 * Constant-data row with n_ID, a separate int n_UI_ID, and string s_UI_WORD.
 */
using Galnevia.Common;

public class GM_TOOL_UI : ConstDataRow<GM_TOOL_UI>
{
    public int n_ID;
    public int n_UI_ID;
    public string s_UI_WORD;

    public GM_TOOL_UI()
    { }
}

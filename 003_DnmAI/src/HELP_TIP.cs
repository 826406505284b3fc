/*
 * Constant-data row holding an int n_ID with title and content strings.
 */
using Galnevia.Common;

public class HELP_TIP : ConstDataRow<HELP_TIP>
{
    public int n_ID;
    public string s_TITLE;
	public string s_CONTENT;

    public HELP_TIP()
    {
    }
}

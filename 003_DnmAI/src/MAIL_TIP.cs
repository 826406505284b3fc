/*
 * Constant-data row holding an int n_ID with title and content strings.
 */
using Galnevia.Common;

public class MAIL_TIP : ConstDataRow<MAIL_TIP>
{
    public int n_ID;
    public string s_TITLE;
    public string s_CONTENT;

}

/*
 * Constant-data row pairing an int n_ID with a group-title string.
 */
using Galnevia.Common;

public class HELP_GROUP_TIP : ConstDataRow<HELP_GROUP_TIP>
{
    public int n_ID;
    public string s_GROUP_TITLE;

    public HELP_GROUP_TIP()
    {
    }
}

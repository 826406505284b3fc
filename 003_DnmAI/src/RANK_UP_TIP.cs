/*
 * Constant-data row pairing an int n_ID with a name string.
 */
using Galnevia.Common;

public class RANK_UP_TIP : ConstDataRow<RANK_UP_TIP>
{
    public int n_ID;
    public string s_NAME;
}

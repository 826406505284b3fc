/*
 * Constant-data row with the same fields as DEVELOPLAB_NAME: n_ID, s_NAME and s_TIP.
 */
using Galnevia.Common;

public class ITEM_NAME : ConstDataRow<ITEM_NAME>
{
    public int n_ID;
    public string s_NAME;
    public string s_TIP;

    public ITEM_NAME()
    {
    }
}

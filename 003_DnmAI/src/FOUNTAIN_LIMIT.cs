/*
 * Constant-data row with n_ID, the n_DEVTYPE_NEED and n_DEVLV_NEED pair, and n_ITEM_LIMIT.
 */
using Galnevia.Common;

public class FOUNTAIN_LIMIT : ConstDataRow<FOUNTAIN_LIMIT>
{
    public int n_ID;
    public int n_DEVTYPE_NEED;
    public int n_DEVLV_NEED;
    public int n_ITEM_LIMIT;

    public FOUNTAIN_LIMIT()
    {
    }
}

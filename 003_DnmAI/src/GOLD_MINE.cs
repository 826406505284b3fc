/*
 * Constant-data row with n_ID, the DEVTYPE and DEVLV need ints, and n_GOLD_EACH.
 */
using Galnevia.Common;

public class GOLD_MINE : ConstDataRow<GOLD_MINE>
{
    public int n_ID;
    public int n_DEVTYPE_NEED;
    public int n_DEVLV_NEED;
    public int n_GOLD_EACH;

    public GOLD_MINE()
    {
    }
}

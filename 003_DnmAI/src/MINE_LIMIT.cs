/*
 * Constant-data row shaped like GOLD_MINE that ends in n_GOLD_LIMIT instead.
 */
using Galnevia.Common;

public class MINE_LIMIT : ConstDataRow<MINE_LIMIT>
{
    public int n_ID;
    public int n_DEVTYPE_NEED;
    public int n_DEVLV_NEED;
    public int n_GOLD_LIMIT;

    public MINE_LIMIT()
    {
    }
}

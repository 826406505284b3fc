/*
 * Constant-data row of six ints; MOB_DATA carries an n_IIIUSTRATIONS field with the same spelling.
 */
using Galnevia.Common;

public class IIIUSTRATIONS : ConstDataRow<IIIUSTRATIONS>
{
    public int n_ID;
    public int n_SCRAP;
    public int n_MONEY;
    public int n_EXCHANGE_ID;
    public int n_EXCHANGE_RANGE;
    public int n_EXCHANGE_LEVEL;

    public IIIUSTRATIONS()
    {
    }
}

/*
 * Constant-data row of two int fields, n_ID and n_GROUP.
 */
using Galnevia.Common;

public class HELP : ConstDataRow<HELP>
{
    public int n_ID;
    public int n_GROUP;

    public HELP()
    {
    }
}

/*
 * Constant-data row shaped like FOUNTAIN_LIMIT, except that its last int is n_SUCCESS.
 */
using Galnevia.Common;

public class FOUNTAIN_SUCCESS : ConstDataRow<FOUNTAIN_SUCCESS>
{
    public int n_ID;
    public int n_DEVTYPE_NEED;
    public int n_DEVLV_NEED;
    public int n_SUCCESS;

    public FOUNTAIN_SUCCESS()
    {
    }
}

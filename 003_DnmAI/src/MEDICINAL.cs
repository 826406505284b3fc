/*
 * Constant-data row with n_ID, DEVTYPE and DEVLV need ints, n_SKILL_ID and n_NUMBER.
 */
using Galnevia.Common;

public class MEDICINAL : ConstDataRow<MEDICINAL>
{
    public int n_ID;
    public int n_DEVTYPE_NEED;
    public int n_DEVLV_NEED;
    public int n_SKILL_ID;
    public int n_NUMBER;

    public MEDICINAL()
    {
    }
}

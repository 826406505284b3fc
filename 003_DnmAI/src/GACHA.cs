/*
 * Constant-data row of eight int fields, running from n_ID and n_GROUP through n_RATE and
 * n_ENSURE.
 */
using Galnevia.Common;

public class GACHA : ConstDataRow<GACHA>
{
    public int n_ID;
    public int n_GROUP;
    public int n_TYPE;
    public int n_GACHAID;
    public int n_EXPOSURE;
    public int n_RATE;
    public int n_ANNOUNCE;
    public int n_ENSURE;

    public GACHA()
    {
    }
}

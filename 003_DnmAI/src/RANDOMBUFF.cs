/*
 * Constant-data row of six ints, where the probability field is spelled n_PROBABILIITY.
 */
using Galnevia.Common;

public class RANDOMBUFF : ConstDataRow<RANDOMBUFF>
{
    public int n_ID;
    public int n_GROUP;
    public int n_PROBABILIITY;
    public int n_TYPE;
    public int n_VALUE;
    public int n_TIME;
}

/*
 * Declares a constant-data row that holds, after n_ID, twenty numbered pairs of int fields, each a
 * type followed by a value.
 */
using Galnevia.Common;

public class DROP_RECOMMEND : ConstDataRow<DROP_RECOMMEND>
{
    public int n_ID;
    /// <summary>
    /// Suffixes run 1 through 20 with no gaps, giving 2 × 20 = 40 pair fields; n_TYPE_k and
    /// n_VALUE_k always sit side by side, type first.
    /// </summary>
    public int n_TYPE_1;
    public int n_VALUE_1;
    public int n_TYPE_2;
    public int n_VALUE_2;
    public int n_TYPE_3;
    public int n_VALUE_3;
    public int n_TYPE_4;
    public int n_VALUE_4;
    public int n_TYPE_5;
    public int n_VALUE_5;
    public int n_TYPE_6;
    public int n_VALUE_6;
    public int n_TYPE_7;
    public int n_VALUE_7;
    public int n_TYPE_8;
    public int n_VALUE_8;
    public int n_TYPE_9;
    public int n_VALUE_9;
    public int n_TYPE_10;
    public int n_VALUE_10;
    public int n_TYPE_11;
    public int n_VALUE_11;
    public int n_TYPE_12;
    public int n_VALUE_12;
    public int n_TYPE_13;
    public int n_VALUE_13;
    public int n_TYPE_14;
    public int n_VALUE_14;
    public int n_TYPE_15;
    public int n_VALUE_15;
    public int n_TYPE_16;
    public int n_VALUE_16;
    public int n_TYPE_17;
    public int n_VALUE_17;
    public int n_TYPE_18;
    public int n_VALUE_18;
    public int n_TYPE_19;
    public int n_VALUE_19;
    public int n_TYPE_20;
    public int n_VALUE_20;
}

/*
 * Declares a constant-data row: n_ID, the DEVTYPE and DEVLV need ints, then twenty numbered item
 * and chance int pairs.
 */
using Galnevia.Common;

public class MYSTERY_FOUNTAIN : ConstDataRow<MYSTERY_FOUNTAIN>
{
    public int n_ID;
    public int n_DEVTYPE_NEED;
    public int n_DEVLV_NEED;
    /// <summary>
    /// Suffixes run 1 through 20 with no gaps, and each item field is directly followed by its
    /// chance, giving 40 slot fields; the count and order match the type and value pairs in
    /// DROP_RECOMMEND.
    /// </summary>
    public int n_ITEM_1;
    public int n_CHANCE_1;
    public int n_ITEM_2;
    public int n_CHANCE_2;
    public int n_ITEM_3;
    public int n_CHANCE_3;
    public int n_ITEM_4;
    public int n_CHANCE_4;
    public int n_ITEM_5;
    public int n_CHANCE_5;
    public int n_ITEM_6;
    public int n_CHANCE_6;
    public int n_ITEM_7;
    public int n_CHANCE_7;
    public int n_ITEM_8;
    public int n_CHANCE_8;
    public int n_ITEM_9;
    public int n_CHANCE_9;
    public int n_ITEM_10;
    public int n_CHANCE_10;
    public int n_ITEM_11;
    public int n_CHANCE_11;
    public int n_ITEM_12;
    public int n_CHANCE_12;
    public int n_ITEM_13;
    public int n_CHANCE_13;
    public int n_ITEM_14;
    public int n_CHANCE_14;
    public int n_ITEM_15;
    public int n_CHANCE_15;
    public int n_ITEM_16;
    public int n_CHANCE_16;
    public int n_ITEM_17;
    public int n_CHANCE_17;
    public int n_ITEM_18;
    public int n_CHANCE_18;
    public int n_ITEM_19;
    public int n_CHANCE_19;
    public int n_ITEM_20;
    public int n_CHANCE_20;

    public MYSTERY_FOUNTAIN()
    {
    }
}

/*
 * Constant-data row pairing an int n_ID with an item-name string.
 */
using Galnevia.Common;

public class GEM_SHOP : ConstDataRow<GEM_SHOP>
{
    public int n_ID;
    public string s_itemName;

    public GEM_SHOP()
    { }
}

/*
 * Constant-data row with n_ID, a mob int, float f_TIME and string s_CASTLOOP.
 */
using Galnevia.Common;

public class ENCHANTMENT : ConstDataRow<ENCHANTMENT>
{
    public int n_ID;
    public int n_MOB;
    public float f_TIME;
    public string s_CASTLOOP;

    public ENCHANTMENT()
    {
    }
}

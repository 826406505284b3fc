/*
 * Constant-data row with n_ID, n_MAIN and n_SUB ints, and s_FUNCTION_STRING.
 */
using Galnevia.Common;

public class OTHER_SETTING : ConstDataRow<OTHER_SETTING>
{
    public int n_ID;
    public int n_MAIN;
    public int n_SUB;
    public string s_FUNCTION_STRING;
}

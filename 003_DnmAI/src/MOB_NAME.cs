/*
 * Constant-data row pairing an int n_ID with a name string.
 */
using Galnevia.Common;

public class MOB_NAME : ConstDataRow<MOB_NAME>
{
    public int n_ID;
    public string s_NAME;

}

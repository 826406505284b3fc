/*
 * Constant-data row pairing an int n_ID with a name string.
 */
using Galnevia.Common;

public class MAP_NAME : ConstDataRow<MAP_NAME>
{
    public int n_ID;
    public string s_NAME;

}

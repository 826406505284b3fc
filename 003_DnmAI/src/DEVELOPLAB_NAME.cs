/*
 * Constant-data row pairing an int n_ID with name and tip strings.
 */
using Galnevia.Common;

public class DEVELOPLAB_NAME : ConstDataRow<DEVELOPLAB_NAME>
{
    public int n_ID;
    public string s_NAME;
    public string s_TIP;

    public DEVELOPLAB_NAME()
    {
    }
}

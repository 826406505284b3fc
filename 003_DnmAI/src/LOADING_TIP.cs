/*
 * Constant-data row pairing an int n_ID with one text string, s_TEXT.
 */
using Galnevia.Common;

public class LOADING_TIP : ConstDataRow<LOADING_TIP>
{
    public int n_ID;
    public string s_TEXT;

    public LOADING_TIP()
    { }
}

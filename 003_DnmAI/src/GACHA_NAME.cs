/*
 * Constant-data row pairing an int n_ID with a title string, s_TITLE.
 */
using Galnevia.Common;

public class GACHA_NAME : ConstDataRow<GACHA_NAME>
{
    public int n_ID;
    public string s_TITLE;

    public GACHA_NAME()
    {
    }
}

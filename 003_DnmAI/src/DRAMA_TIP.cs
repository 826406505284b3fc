/*
 * Constant-data row pairing an int n_ID with one string, s_DRAMA_WORD.
 */
using Galnevia.Common;

public class DRAMA_TIP : ConstDataRow<DRAMA_TIP>
{
    public int n_ID;
    public string s_DRAMA_WORD;

    public DRAMA_TIP()
    {
    }
}

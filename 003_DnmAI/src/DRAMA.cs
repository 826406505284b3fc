/*
 * Constant-data row with n_ID, group, mob and seat ints, and show and media strings.
 */
using Galnevia.Common;

public class DRAMA : ConstDataRow<DRAMA>
{
    public int n_ID;
    public int n_GROUP;
    public int n_MOBID;
    public string s_SHOW;
    public int n_SEAT;
    public string s_MEDIA;

    public DRAMA()
    {
    }
}

/*
 * Constant-data row with n_ID, n_PLAYER_RANK and an icon string.
 */
using Galnevia.Common;

public class RANK_UP : ConstDataRow<RANK_UP>
{
    public int n_ID;
    public int n_PLAYER_RANK;
    public string s_ICON;
}

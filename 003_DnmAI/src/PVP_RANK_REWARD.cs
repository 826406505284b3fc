/*
 * Constant-data row with n_ID, rank maximum and limit ints, and three numbered n_LINKMAIL_ ints.
 */
using Galnevia.Common;

public class PVP_RANK_REWARD : ConstDataRow<PVP_RANK_REWARD>
{
    public int n_ID;
    public int n_RANK_MAX;
    public int n_RANK_LIMIT;
    public int n_LINKMAIL_1;
    public int n_LINKMAIL_2;
    public int n_LINKMAIL_3;
}

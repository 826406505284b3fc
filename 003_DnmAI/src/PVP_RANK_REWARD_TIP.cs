/*
 * Constant-data row pairing n_ID with s_TIP; String here is System.String, the same type as
 * string.
 */
using System;
using Galnevia.Common;

public class PVP_RANK_REWARD_TIP : ConstDataRow<PVP_RANK_REWARD_TIP>
{
    public int n_ID;
    public String s_TIP;
}

/*
 * Constant-data row pairing an int n_ID with a rank-name string.
 */
using System;
using Galnevia.Common;

public class PVP_TIP : ConstDataRow<PVP_TIP>
{    
    public int n_ID;
    public String s_RANK_NAME;
}

/*
 * Constant-data row with n_ID, n_RANKPOINT, two icon strings and n_PVP_RANDOMBUFF.
 */
using System;
using Galnevia.Common;

public class PVP : ConstDataRow<PVP>
{
    public int n_ID;
    public int n_RANKPOINT;
    public String s_RANKICON;
    public String s_RANKICON2;
    public int n_PVP_RANDOMBUFF;
}

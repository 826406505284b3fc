/*
 * Constant-data row pairing an int n_ID with a name String.
 */
using System;
using Galnevia.Common;

public class RAID_TIP : ConstDataRow<RAID_TIP>
{   
    public int n_ID;
    public String s_NAME;
}

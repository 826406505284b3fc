/*
 * Constant-data row holding n_ID, with start and end times held as strings.
 */
using System;
using Galnevia.Common;

public class PVP_SCHEDULE : ConstDataRow<PVP_SCHEDULE>
{
    
    public int n_ID;
    public String s_START_TIME;
    public String s_END_TIME;

}

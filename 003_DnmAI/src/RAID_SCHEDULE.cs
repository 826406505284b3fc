/*
 * Declares a constant-data row: n_STAGE_ID, begin and end times as strings, and n_RAID_ ints with
 * curves.
 */
using System;
using Galnevia.Common;

public class RAID_SCHEDULE : ConstDataRow<RAID_SCHEDULE>
{

	public int    n_ID                  ;
   	public int    n_STAGE_ID            ;
   	public String s_BEGIN_TIME          ;
   	public String s_END_TIME            ;
   	public int    n_RAID_BOSS_MAXLV     ;
   	public int    n_RAID_POINT          ;
   	public int    n_RAID_MOB            ;
   	/// <summary>
   	/// HPMAX, ATKMAX, DEFMAX and POINTMAX are ints, each directly followed by its own float curve.
   	/// </summary>
   	public int    n_RAID_HPMAX          ;
   	public float  f_RAID_HPCURVE        ;
   	public int    n_RAID_ATKMAX         ;
   	public float  f_RAID_ATKCURVE       ;
   	public int    n_RAID_DEFMAX         ;
   	public float  f_RAID_DEFCURVE       ;
    public int    n_RAID_POINTMAX       ;
    public float  f_RAID_POINTCURVE     ;
    public int    n_DROP_GROUP          ;

}

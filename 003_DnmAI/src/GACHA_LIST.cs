/*
 * Declares a constant-data row that mixes cost and group ints with icon, banner, time and version
 * strings.
 */
using Galnevia.Common;

public class GACHA_LIST : ConstDataRow<GACHA_LIST>
{
    public int n_ID;
    public string s_ICON;
    public int n_MODIFY;
    public int n_STATE;
    public int n_COINTYPE;
    public int n_COIN;
    public int n_CONTINUOUS;
    public int n_CONTINUOUS_COIN;
    public int n_GROUPID;
    public int n_BONUS_TYPE;
    public int n_VALUE_X;
    public int n_VALUE_Y;
    /// <summary>
    /// Start and end times are each split across two strings, suffixed 1 and 2, and are held as
    /// text rather than a date type.
    /// </summary>
    public string s_START_TIME1;
    public string s_START_TIME2;
    public string s_END_TIME1;
    public string s_END_TIME2;
    public string s_banner;
    public int n_GROUPID_MIN;
    public int n_GROUPID_MAX;
    public int n_GROUPID_number;

    public string s_TC_VER;
    public string s_JP_VER;
    public string s_CN_VER;
}

/*
 * Constant-data row with n_ID, n_TYPE and two values, and three version strings.
 */
using Galnevia.Common;

public class MAIL : ConstDataRow<MAIL>
{
    public int n_ID;
    public int n_TYPE;
    public int n_VALUE1;
    public int n_VALUE2;

    public string s_TC_VER;
    public string s_JP_VER;
    public string s_CN_VER;

}

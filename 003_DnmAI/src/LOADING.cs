/*
 * Constant-data row with n_ID, foreground and background strings, and version strings in TC, CN,
 * JP order.
 */
using Galnevia.Common;

public class LOADING : ConstDataRow<LOADING>
{
    public int n_ID;
    public string s_FOREGROUND;
    public string s_BACKGROUND;

     public string s_TC_VER;
     public string s_CN_VER;
     public string s_JP_VER;

    public LOADING()
    { }
}

/*
 * Declares a constant-data row: n_ID, level and cost ints, an icon string, five numbered factor
 * and amount pairs, and three version strings.
 */
using Galnevia.Common;

public class DEVELOPLAB : ConstDataRow<DEVELOPLAB>
{
    public int n_ID;
    public int n_DEVTYPE;
    public int n_DEVLV;
    public string s_ICON;
    public int n_PLAYERLV;
    public int n_DEVTYPE_NEED;
    public int n_DEVLV_NEED;
    public int n_DEVCOST;
    /// <summary>
    /// The pairs run 1 through 5, each factor directly followed by its amount.
    /// </summary>
    public int n_FACTOR_1;
    public int n_AMOUNT_1;
    public int n_FACTOR_2;
    public int n_AMOUNT_2;
    public int n_FACTOR_3;
    public int n_AMOUNT_3;
    public int n_FACTOR_4;
    public int n_AMOUNT_4;
    public int n_FACTOR_5;
    public int n_AMOUNT_5;
    public string s_TC_VER;
    public string s_JP_VER;
    public string s_CN_VER;
}

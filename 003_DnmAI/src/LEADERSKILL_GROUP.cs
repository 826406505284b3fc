/*
 * Constant-data row with n_ID, n_GROUP, n_SKILL_ID and n_PROBABILITY ints, plus three version
 * strings.
 */
using Galnevia.Common;

public class LEADERSKILL_GROUP : ConstDataRow<LEADERSKILL_GROUP>
{
    public int n_ID;
    public int n_GROUP;
    public int n_SKILL_ID;
    public int n_PROBABILITY;

    public string s_TC_VER;
    public string s_JP_VER;
    public string s_CN_VER;

}

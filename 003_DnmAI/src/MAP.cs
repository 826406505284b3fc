/*
 * Constant-data row with n_ID, model and area strings, next and story int IDs, and version
 * strings.
 */
using Galnevia.Common;

public class MAP : ConstDataRow<MAP>
{
    public int n_ID;
    public string s_MODEL_ID;
    public int n_NEXT_ID;
    public int n_STORY_ID;
    public string s_AREA_ID;

    public string s_TC_VER;
    public string s_JP_VER;
    public string s_CN_VER;

}

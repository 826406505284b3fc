/// <summary>
/// Row pairing a role id with its name and detail text.
/// </summary>
public class SKILL_TIPS : Galnevia.Common.ConstDataRow<SKILL_TIPS>
{
    public int n_ID = 0 ;//职能id
    public string s_NAME ;//职能名
    public string s_CONTENT ;//职能详细
}

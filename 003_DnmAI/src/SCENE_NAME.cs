/// <summary>
/// Row pairing an integer scene-name id with its name string.
/// </summary>
public class SCENE_NAME : Galnevia.Common.ConstDataRow<SCENE_NAME>
{
    public int n_ID = 0 ;//场景名称id
    public string s_NAME ;//场景名称
}

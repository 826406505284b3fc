/// <summary>
/// Row holding a text table id, its table name and a description.
/// </summary>
public class TEXT_TABLE_LIST : Galnevia.Common.ConstDataRow<TEXT_TABLE_LIST>
{
    public int n_ID = 0 ;//ID
    public string s_NAME ;//表名
    public string s_NOTE ;//描述
}

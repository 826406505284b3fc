/// <summary>
/// Row pairing a table id with the table's name.
/// </summary>
public class TABLE_LIST : Galnevia.Common.ConstDataRow<TABLE_LIST>
{
    public int n_ID = 0 ;//ID
    public string s_NAME ;//表名
}

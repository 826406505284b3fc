/// <summary>
/// Row pairing a trade id with its group name string.
/// </summary>
public class TRANSACTION_NAME : Galnevia.Common.ConstDataRow<TRANSACTION_NAME>
{
    public int n_ID = 0 ;//交易ID
    public string s_GROUP ;//交易
}

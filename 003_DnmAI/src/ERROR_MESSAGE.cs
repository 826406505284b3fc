/*
 * Constant-data row pairing an int n_ID with one message string, s_ErrMsg.
 */
using Galnevia.Common;

public class ERROR_MESSAGE : ConstDataRow<ERROR_MESSAGE>
{
    public int n_ID;
    public string s_ErrMsg;

    public ERROR_MESSAGE()
    {
    }
}

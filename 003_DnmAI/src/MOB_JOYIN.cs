/*
 * Constant-data row of six ints, including n_MOB_ID, n_MOB_NUM and n_MOVE_TIME.
 */
using Galnevia.Common;

public class MOB_JOYIN : ConstDataRow<MOB_JOYIN>
{
    public int n_ID;
    public int n_MOB_ID;
    public int n_MOB_NUM;
    public int n_JOYIN_TYPE;
    public int n_MOVE_TIME;
    public int n_SERVIVE_NUM;

}

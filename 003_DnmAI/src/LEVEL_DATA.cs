/*
 * Constant-data row of nine ints, with an n_EXP and n_TOTALEXP pair and a matching n_ROLE_ pair.
 */
using Galnevia.Common;

public class LEVEL_DATA : ConstDataRow<LEVEL_DATA>
{
    public int n_ID;
    public int n_EXP;
    public int n_TOTALEXP;
    public int n_MAX_ACT;
    public int n_MAX_COST;
    public int n_TALENT;
    public int n_MONEY;
    public int n_ROLE_EXP;
    public int n_ROLE_TOTALEXP;

}

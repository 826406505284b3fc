/*
 * Constant-data row of five ints: n_ID, level, probability, and a power minimum and maximum.
 */
using Galnevia.Common;

public class LEADERSKILL_POWER : ConstDataRow<LEADERSKILL_POWER>
{
    public int n_ID;
    public int n_LEVEL;
    public int n_PROBABILITY;
    public int n_POWER_MIN;
    public int n_POWER_MAX;

}

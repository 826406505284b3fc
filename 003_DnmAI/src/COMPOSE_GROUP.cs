/*
 * Declares a constant-data row type, passed to ConstDataRow as its own type argument, with an int
 * n_ID and five numbered groups of int fields.
 */
using Galnevia.Common;

public class COMPOSE_GROUP : ConstDataRow<COMPOSE_GROUP>
{
    public int n_ID;
    /// <summary>
    /// Suffixes run 2 through 6, with no group 1, and each group repeats the same six fields in one
    /// order, giving 5 × 6 = 30 fields after n_ID.
    /// </summary>
    public int n_EVOLUTION_NEED_2;
    public int n_NEED_QUANTITY_2;
    public int n_MATERIAL_A_2;
    public int n_NUMBER_A_2;
    public int n_MATERIAL_B_2;
    public int n_NUMBER_B_2;
    public int n_EVOLUTION_NEED_3;
    public int n_NEED_QUANTITY_3;
    public int n_MATERIAL_A_3;
    public int n_NUMBER_A_3;
    public int n_MATERIAL_B_3;
    public int n_NUMBER_B_3;
    public int n_EVOLUTION_NEED_4;
    public int n_NEED_QUANTITY_4;
    public int n_MATERIAL_A_4;
    public int n_NUMBER_A_4;
    public int n_MATERIAL_B_4;
    public int n_NUMBER_B_4;
    public int n_EVOLUTION_NEED_5;
    public int n_NEED_QUANTITY_5;
    public int n_MATERIAL_A_5;
    public int n_NUMBER_A_5;
    public int n_MATERIAL_B_5;
    public int n_NUMBER_B_5;
    public int n_EVOLUTION_NEED_6;
    public int n_NEED_QUANTITY_6;
    public int n_MATERIAL_A_6;
    public int n_NUMBER_A_6;
    public int n_MATERIAL_B_6;
    public int n_NUMBER_B_6;

    public COMPOSE_GROUP()
    {
    }
}

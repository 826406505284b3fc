/*
 * One constant data row of its own ConstDataRow type, made of nine integer fields.
 */
using Galnevia.Common;

public class AICHANGE : ConstDataRow<AICHANGE>
{
	public int n_ID;
	public int n_CONDITION_OUT;
	public int n_CONDITION_X;
	public int n_CONDITION_Y;
	public int n_ACTION;
	public int n_X;
	public int n_Y;
	public int n_AI;
	public int n_NCHANGE;
}

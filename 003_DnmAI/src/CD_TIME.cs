/*
 * A ConstDataRow of its own type pairing an integer n_ID with a float f_TIME.
 */
using Galnevia.Common;

public class CD_TIME : ConstDataRow<CD_TIME>
{
	public int n_ID;
	public float f_TIME;
}

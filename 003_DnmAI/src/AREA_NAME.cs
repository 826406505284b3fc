/*
 * A ConstDataRow of its own type pairing an integer n_ID with a string s_NAME.
 */
using Galnevia.Common;

public class AREA_NAME : ConstDataRow<AREA_NAME>
{
	public int n_ID;
	public string s_NAME;
}

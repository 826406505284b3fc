/*
 * A ConstDataRow of its own type holding an integer n_ID and two strings, s_NAME and s_TIP.
 */
using Galnevia.Common;

public class ASSEMBLE_NAME : ConstDataRow<ASSEMBLE_NAME>
{
	public int n_ID;
	public string s_NAME;
	public string s_TIP;
}

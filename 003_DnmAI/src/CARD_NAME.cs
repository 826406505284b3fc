/*
 * A ConstDataRow of its own type: an integer ID and three strings, s_NAME, s_TIP and s_CV.
 */
using Galnevia.Common;

public class CARD_NAME : ConstDataRow<CARD_NAME>
{
	public int n_ID;
	public string s_NAME;
	public string s_TIP;
	public string s_CV;
}

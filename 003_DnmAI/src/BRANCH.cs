/*
 * A ConstDataRow of its own type: an integer ID, a model string and four integers.
 */
using Galnevia.Common;

public class BRANCH : ConstDataRow<BRANCH>
{
	public int n_ID;
	public string s_MODEL;
	public int n_TEXTURES;
	public int n_CARD_ID;
	public int n_STAGE_BEGIN;
	public int n_STAGE_END;
}

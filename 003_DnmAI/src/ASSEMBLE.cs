/*
 * One constant data row of its own ConstDataRow type: an ID, four role integers, a result and
 * three strings.
 */
using Galnevia.Common;

public class ASSEMBLE : ConstDataRow<ASSEMBLE>
{
	public int n_ID;
	public int n_ROLE1;
	public int n_ROLE2;
	public int n_ROLE3;
	public int n_ROLE4;
	public int n_RESULT;
	public string s_TC_VER;
	public string s_JP_VER;
	public string s_CN_VER;
}

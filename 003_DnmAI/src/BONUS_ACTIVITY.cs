/*
 * One constant data row of its own ConstDataRow type: seven integer fields, then s_BEGIN_TIME and
 * s_END_TIME kept as strings.
 */
using Galnevia.Common;

public class BONUS_ACTIVITY : ConstDataRow<BONUS_ACTIVITY>
{
	public int n_ID;
	public int n_BONUS;
	public int n_BONUS_VAR;
	public int n_BONUS_NAME;
	public int n_START_TYPE;
	public int n_AREA;
	public int n_EACH_WEEK;
	public string s_BEGIN_TIME;
	public string s_END_TIME;
}

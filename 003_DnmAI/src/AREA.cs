/*
 * One constant data row of its own ConstDataRow type, with three integer fields and seven string
 * fields.
 */
using Galnevia.Common;

public class AREA : ConstDataRow<AREA>
{
	public int n_ID;
	public string s_SCENARIO_ID;
	public string s_WORD_XY;
	public int n_CONDITION_ID;
	public string s_CLEAR_REWARD;
	public int n_STORY_ID;
	public string s_CRITICAL_STORY;
	public string s_TC_VER;
	public string s_JP_VER;
	public string s_CN_VER;
}

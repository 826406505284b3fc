/*
 * One row of constant table data as a ConstDataRow of its own type, mixing integer fields with
 * three string fields at the end.
 */
using Galnevia.Common;

public class ACHIEVEMENT : ConstDataRow<ACHIEVEMENT>
{
	public int n_ID;
	public int n_DISPLAY;
	public int n_MODIFY;
	public int n_CONDITION_TYPE;
	
	/// <summary>
	/// Six numbered n_MUSTBE and n_VALUE pairs follow, each pair sharing a suffix from 1 to 6.
	/// </summary>
	public int n_MUSTBE_1;
	public int n_VALUE_1;
	
	public int n_MUSTBE_2;
	public int n_VALUE_2;
	
	public int n_MUSTBE_3;
	public int n_VALUE_3;
		
	public int n_MUSTBE_4;
	public int n_VALUE_4;
	
	public int n_MUSTBE_5;
	public int n_VALUE_5;
	
	public int n_MUSTBE_6;
	public int n_VALUE_6;
	
	public int n_RESET;
	public int n_ITEMTYPE;
	public int n_QUANTITY;
	public int n_QUANTITY2;
	public int n_PREPOSITION;
	public int n_COUNT;
	public int n_COUNT_GROUP;
	public int n_VISIBLE_CHECK;
	
	public string s_TC_VER;
	public string s_CN_VER;
	public string s_JP_VER;
}

/*
 * Adds the count of active NGUI draw calls to the base status line when that list exists.
 */
using UnityEngine;

public class NGUIDebugConsole : DebugConsole 
{
	protected override string GetStatus ()
	{
		string str = base.GetStatus();
		if(UIDrawCall.activeList != null)
			str += string.Format(", UIDrawCall:{0}", UIDrawCall.activeList.size);
		return str;
	}
}

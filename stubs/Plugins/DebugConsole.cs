// Stand-in for the on-screen debug console plug-in script (DebugConsole): nothing is drawn; it
// keeps the show switch and gives its status line.
using System;
using UnityEngine;

public class DebugConsole : MonoBehaviour
{
	public static bool ms_bShowUI;

	protected virtual string GetStatus()
	{
		return string.Format("Mem:{0}MB", GC.GetTotalMemory(false) >> 20);
	}
}

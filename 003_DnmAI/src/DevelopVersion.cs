/*
 * An IVersion that does no lookup: CheckVersion waits one frame and always reports success,
 * LastestVersion returns the same field as NowVersion, and WebPage is null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class DevelopVersion : IVersion
{
	private string nowVersion;
	private string appName;
	
	public DevelopVersion ()
	{
	}
	
	#region IVersion	
	public string AppName { get { return this.appName; } }
	public string NowVersion { get { return this.nowVersion; } }
	public string LastestVersion { get { return nowVersion; } }
	public string WebPage { get { return null; } }
	
	public System.Collections.IEnumerator CheckVersion (Action<bool, IVersion> callback)
	{
		yield return 0;
		
		if(callback!=null)
		{
			callback(true,this);
		}
	}	
	#endregion
}

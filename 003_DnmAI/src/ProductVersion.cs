/*
 * An IVersion with no remote lookup: CheckVersion reads the installed version and app name, waits
 * one frame and always reports success, so LastestVersion always equals NowVersion.
 */
using System;
using Galnevia;
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class ProductVersion : IVersion
{
	private string nowVersion;
	private string appName;
	
	public ProductVersion ()
	{
	}
	
	#region IVersion
	/// <summary>
	/// WebPage returns a fixed address rather than a store page.
	/// </summary>
	public string WebPage {	get { return "http://www.gamestudio.example/"; } }
	public string AppName { get { return this.appName; } }
	public string NowVersion { get { return this.nowVersion; } }
	public string LastestVersion { get { return nowVersion; } }
	
	public System.Collections.IEnumerator CheckVersion (Action<bool, IVersion> callback)
	{
		nowVersion = CommonBinding.GetVersion();
		appName = CommonBinding.GetName();

		yield return 0;
		
		if(callback!=null)
		{
			callback(true,this);
		}
	}	
	#endregion
}

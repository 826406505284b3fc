/*
 * Implements IVersion for Android by fetching the app's public Google Play page and cutting the
 * latest version string out of its HTML text. The installed version is read once in the
 * constructor, while LastestVersion stays null until CheckVersion, run as a coroutine, finishes a
 * successful lookup and passes the outcome to its callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class AndroidVersion : IVersion
{
	//-----------------------------------
	// Constants
	//-----------------------------------	
	private const string APP_LOOKUP_URL = "https://play.google.com/store/apps/details?id={0}";
	
	//-----------------------------------
	// Properties
	//-----------------------------------	
	private string nowVersion;
	private string lastestVersion;
	private string appID;
	
	//-----------------------------------
	// Constructor
	//-----------------------------------	
	public AndroidVersion(string appID)
	{
		this.appID = appID;
		this.nowVersion = CommonBinding.GetVersion();
	}
	
	#region IVersion
	public string NowVersion { get { return nowVersion; } }
	public string LastestVersion { get { return lastestVersion; } }
	public string WebPage { get { return string.Format(APP_LOOKUP_URL,appID); } }
	public string AppName { get { return appID; } }
	
	public IEnumerator CheckVersion(Action<bool,IVersion> callback)
	{
		var url = string.Format(APP_LOOKUP_URL,appID);
		var www = new WWW(url);
		
		yield return www;
		
		bool isSuccess = string.IsNullOrEmpty(www.error);
		if(isSuccess)
		{
			try
			{				
				string webString = www.text;
				
				var keyword = "softwareVersion";
				int index = webString.IndexOf(keyword);
				// Example: if the text after the keyword is ">1.2.3</div>, the next '<' is at
				// index 7 and Substring(2, 5) gives 1.2.3, skipping the two characters after the
				// keyword.
				webString = webString.Substring(index+keyword.Length);
				
				index = webString.IndexOf("<");
				this.lastestVersion = webString.Substring(2,index-2);
			}
			catch(Exception e)
			{
				// Any exception while slicing marks the check as failed; the callback below still
				// runs.
				isSuccess = false;
				Debug.LogWarning("Load version fail, message="+e.Message);
			}
		}
		
		if(callback!=null)
		{
			callback(isSuccess,this);
		}
	}	
	#endregion

}

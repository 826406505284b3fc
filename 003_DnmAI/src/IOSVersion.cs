/*
 * Implements IVersion for iOS by querying the public iTunes lookup service with an app ID and
 * country and reading the latest version from its JSON reply. CheckVersion, run as a coroutine,
 * first reads the installed version and app name, so NowVersion and AppName stay null, and WebPage
 * lacks the name, until it has started.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class IOSVersion:IVersion
{
	//-----------------------------------
	// Constants
	//-----------------------------------	
	private const string APP_LOOKUP_URL = 
		"http://itunes.apple.com/lookup?country={0}&id={1}";
	
	private const string APP_STORE_URL = "https://itunes.apple.com/{0}/app/{1}/id{2}";
	
	//-----------------------------------
	// JSONObject
	//-----------------------------------	
	private class LookupResponse
	{
		/// <summary>
		/// Matches the reply's top-level fields; each result is kept as a loose dictionary.
		/// </summary>
		public int resultCount;
		public Dictionary<string,object>[] results;
	}
	
	//-----------------------------------
	// Properties
	//-----------------------------------	
	private string nowVersion;
	private string lastestVersion;
	private string country;
	private string appName;
	private int appID;
	
	//-----------------------------------
	// Constructor
	//-----------------------------------	
	public IOSVersion(int appID,string country)
	{
		this.appID = appID;
		this.country = country;
	}
	
	#region IVersion
	public string NowVersion { get { return nowVersion; } }
	public string AppName { get { return appName; } }
	public string LastestVersion { get { return lastestVersion; } }
	public string WebPage { get { return string.Format(APP_STORE_URL,country,appName,appID); } }
	
	public System.Collections.IEnumerator CheckVersion (Action<bool, IVersion> callback)
	{
		nowVersion = CommonBinding.GetVersion();
		appName = CommonBinding.GetName();
		
		var url = string.Format(APP_LOOKUP_URL,country,appID);
		var www = new WWW(url);
		
		yield return www;
		
		bool isSuccess = string.IsNullOrEmpty(www.error);
		if(isSuccess) 
		{
			try
			{
				var info = JsonReader.Deserialize<LookupResponse>(www.text);
				// Only the first result is read; an empty or missing results array throws here and
				// is reported as a failure through the catch below.
				lastestVersion = info.results[0]["version"] as string;
			}
			catch(Exception e)
			{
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

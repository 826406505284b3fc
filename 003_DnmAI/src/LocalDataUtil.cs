/*
 * Stores objects as JSON strings in PlayerPrefs under a given key and reads them back.
 */
using UnityEngine;
using JsonFx.Json;

public class LocalDataUtil
{
	public LocalDataUtil ()
	{
	}
	
	#region Operation
	public static bool HasData(string name)
	{
		return PlayerPrefs.HasKey(name);
	}
	
	public static void Save(string name,object data)
	{
		PlayerPrefs.SetString(name,JsonWriter.Serialize(data));
		// Written to disk right after every save.
		PlayerPrefs.Save();
	}
	
	public static T Load<T>(string name)
	{
		// A missing key yields default(T), which is null for reference types.
		var data = default(T);
		if(PlayerPrefs.HasKey(name))
		{
			data = JsonReader.Deserialize<T>(PlayerPrefs.GetString(name));
		}
		return data;
	}
	
	public static void Delete(string name)
	{
		if(!PlayerPrefs.HasKey(name))
		{
			return;
		}		
		PlayerPrefs.DeleteKey(name);
	}
	#endregion	
}

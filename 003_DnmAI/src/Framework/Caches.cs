using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Loaded assets kept in memory by path, each with a reference count. An entry goes when its
/// count falls to zero, when cleaned by path, or in a clean of everything not excluded.
/// </summary>
public class MemoryCache
{
	private class Entry
	{
		public object content;
		public int referenceCount;
	}

	private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>(StringComparer.Ordinal);

	public int Count
	{
		get { return entries.Count; }
	}

	public bool Contains(string path)
	{
		return path != null && entries.ContainsKey(path);
	}

	/// <summary>Stores the content; an entry already there keeps its reference count.</summary>
	public void Save(string path, object content)
	{
		Entry entry;
		if (!entries.TryGetValue(path, out entry))
		{
			entry = new Entry();
			entries.Add(path, entry);
		}
		else if (!ReferenceEquals(entry.content, content))
		{
			Release(path, entry.content);
		}
		entry.content = content;
	}

	public T GetContent<T>(string path, bool increaseReference)
	{
		Entry entry;
		if (path == null || !entries.TryGetValue(path, out entry))
		{
			return default(T);
		}
		if (increaseReference)
		{
			entry.referenceCount++;
		}
		return entry.content is T ? (T)entry.content : default(T);
	}

	public void IncreaseReferenceCount(string path, int count)
	{
		Entry entry;
		if (entries.TryGetValue(path, out entry))
		{
			entry.referenceCount += count;
		}
	}

	/// <summary>One user less; the last one gone takes the entry with it.</summary>
	public void DecreaseReferenceCount(string path)
	{
		Entry entry;
		if (entries.TryGetValue(path, out entry) && --entry.referenceCount <= 0)
		{
			Clean(path);
		}
	}

	public void Clean(string path)
	{
		Entry entry;
		if (entries.TryGetValue(path, out entry))
		{
			entries.Remove(path);
			Release(path, entry.content);
		}
	}

	/// <summary>Cleans every entry but the excluded paths (and those Keep holds on to).</summary>
	public void CleanWithoutPath(string[] excludePaths)
	{
		List<string> paths = new List<string>(entries.Keys);
		foreach (string path in paths)
		{
			if (excludePaths != null && Array.IndexOf(excludePaths, path) >= 0)
			{
				continue;
			}
			if (Keep(entries[path].content))
			{
				continue;
			}
			Clean(path);
		}
	}

	/// <summary>Cleans the entries no one references; true if any went.</summary>
	public bool CleanUnusedAssets()
	{
		List<string> unused = new List<string>();
		foreach (KeyValuePair<string, Entry> pair in entries)
		{
			if (pair.Value.referenceCount <= 0)
			{
				unused.Add(pair.Key);
			}
		}
		foreach (string path in unused)
		{
			Clean(path);
		}
		return unused.Count > 0;
	}

	/// <summary>Whether a clean of everything keeps this content.</summary>
	protected virtual bool Keep(object content)
	{
		return false;
	}

	/// <summary>Frees what the content holds once it leaves the cache.</summary>
	protected virtual void Release(string path, object content)
	{
		AssetBundle bundle = content as AssetBundle;
		if (bundle != null)
		{
			bundle.Unload(false);
		}
	}
}

/// <summary>
/// The memory cache used with the UI toolkit: atlas prefabs survive a clean of everything, since
/// widgets use them across scenes; AtlasSetter unloads them itself by path.
/// </summary>
public class NGUICache : MemoryCache
{
	protected override bool Keep(object content)
	{
		GameObject go = content as GameObject;
		return go != null && go.GetComponent<UIAtlas>() != null;
	}
}

/// <summary>
/// Files kept on the device, under Application.persistentDataPath/&lt;folder&gt;, by relative path.
/// </summary>
public class FileCache
{
	private readonly string root;

	public FileCache(string folder)
	{
		root = Path.Combine(Application.persistentDataPath, folder);
	}

	/// <summary>The file's full path, or its file:// URL.</summary>
	public string ConvertToFilePath(string path, bool isURL = false)
	{
		string full = Path.Combine(root, path);
		return isURL ? new Uri(full).AbsoluteUri : full;
	}

	public bool Contains(string path)
	{
		return !string.IsNullOrEmpty(path) && File.Exists(ConvertToFilePath(path));
	}

	/// <summary>The file as text (T string) or bytes (T byte[] or object); else the default.</summary>
	public T GetContent<T>(string path)
	{
		if (!Contains(path))
		{
			return default(T);
		}
		string file = ConvertToFilePath(path);
		if (typeof(T) == typeof(string))
		{
			return (T)(object)File.ReadAllText(file, Encoding.UTF8);
		}
		if (typeof(T) == typeof(byte[]) || typeof(T) == typeof(object))
		{
			return (T)(object)File.ReadAllBytes(file);
		}
		return default(T);
	}

	/// <summary>Writes bytes, or text as UTF-8; false if the data is neither or cannot be written.</summary>
	public bool Save(string path, object data)
	{
		byte[] bytes = data as byte[];
		if (bytes == null && data is string)
		{
			bytes = Encoding.UTF8.GetBytes((string)data);
		}
		if (bytes == null || string.IsNullOrEmpty(path))
		{
			return false;
		}
		try
		{
			string file = ConvertToFilePath(path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, bytes);
			return true;
		}
		catch (IOException e)
		{
			Debug.LogWarning("FileCache: cannot save " + path + ": " + e.Message);
			return false;
		}
	}

	/// <summary>Deletes every file of the cache.</summary>
	public void Clean()
	{
		if (Directory.Exists(root))
		{
			Directory.Delete(root, true);
		}
	}

	public void Clean(string path)
	{
		if (Contains(path))
		{
			File.Delete(ConvertToFilePath(path));
		}
	}
}

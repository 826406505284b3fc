using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads a list of assets (relative paths through AssetManager, or whole URLs) with a number of
/// loads at a time, reporting each item, the progress, errors and the end. A failed item stays in
/// the list and is tried again by the next Start. Pause lets running loads finish but starts no
/// more; Start resumes.
/// </summary>
public class MultiLoader
{
	private class Item
	{
		public string path;
		public bool isURL;
		public AssetType? type;
		public int size;
		public bool? useAssetCache;
		public Action<IAssetToken> callback;
		public IAssetToken token;
		public bool loaded;
		public bool failed;
	}

	private readonly List<Item> items = new List<Item>();
	private readonly List<Item> running = new List<Item>();
	private readonly Dictionary<string, object> contents = new Dictionary<string, object>(StringComparer.Ordinal);
	private int maxConnections = 1;

	/// <summary>An item done: its path and content.</summary>
	public event Action<string, object> OnItemComplete;
	/// <summary>An item failed: its path and the message.</summary>
	public event Action<string, string> OnError;
	/// <summary>Part done, 0 to 1 (by size when every item's size is known, else by count).</summary>
	public event Action<float> OnProgress;
	/// <summary>Every item is loaded.</summary>
	public event Action OnComplete;

	public MultiLoader()
	{
		UseLoaderCache = true;
		AvoidBrowserCache = true;
	}

	/// <summary>Keep each loaded content in the loader for GetContentFromCache.</summary>
	public bool UseLoaderCache { get; set; }

	/// <summary>URLs are fetched with a no-cache query.</summary>
	public bool AvoidBrowserCache { get; set; }

	public bool IsRunning { get; private set; }

	public bool IsPaused { get; private set; }

	public int TotalNum
	{
		get { return items.Count; }
	}

	public int LoadedNum
	{
		get { return items.FindAll(i => i.loaded).Count; }
	}

	public bool IsDone
	{
		get { return LoadedNum == TotalNum; }
	}

	public void AddRelativePath(string path, AssetType? type = null, int size = 0, bool? useAssetCache = null, Action<IAssetToken> callback = null)
	{
		Add(path, false, type, size, useAssetCache, callback);
	}

	public void AddRelativePath(string path, AssetType type, Action<IAssetToken> callback)
	{
		Add(path, false, type, 0, null, callback);
	}

	public void AddURL(string url, AssetType type)
	{
		Add(url, true, type, 0, null, null);
	}

	private void Add(string path, bool isURL, AssetType? type, int size, bool? useAssetCache, Action<IAssetToken> callback)
	{
		if (string.IsNullOrEmpty(path) || ContainPath(path))
		{
			return;
		}
		items.Add(new Item { path = path, isURL = isURL, type = type, size = size, useAssetCache = useAssetCache, callback = callback });
	}

	public bool ContainPath(string path)
	{
		return items.Exists(i => i.path == path);
	}

	public object GetContentFromCache(string path)
	{
		object content;
		return path != null && contents.TryGetValue(path, out content) ? content : null;
	}

	/// <summary>Starts (or resumes) loading the items not yet loaded.</summary>
	public void Start(int connections = 3)
	{
		if (IsRunning)
		{
			return;
		}
		maxConnections = Math.Max(1, connections);
		IsRunning = true;
		IsPaused = false;
		items.ForEach(i => i.failed = false);
		LoadNext();
		CheckFinish();
	}

	public void Pause()
	{
		if (IsRunning)
		{
			IsRunning = false;
			IsPaused = true;
		}
	}

	/// <summary>Cancels the running loads; loaded items stay.</summary>
	public void Stop()
	{
		IsRunning = false;
		IsPaused = false;
		foreach (Item item in running.ToArray())
		{
			Detach(item);
			if (AssetManager.IsAvaiable)
			{
				Singleton<AssetManager>.Instance.Stop(item.token);
			}
			item.token = null;
		}
		running.Clear();
	}

	/// <summary>Releases every loaded content and empties the list.</summary>
	public void Unload()
	{
		Unload(false);
	}

	private void Unload(bool isForce)
	{
		foreach (Item item in items.ToArray())
		{
			Unload(item, isForce);
		}
	}

	public void Unload(string path)
	{
		Item item = items.Find(i => i.path == path);
		if (item != null)
		{
			Unload(item, false);
		}
	}

	private void Unload(Item item, bool isForce)
	{
		if (item.loaded && !item.isURL && AssetManager.IsAvaiable)
		{
			Singleton<AssetManager>.Instance.UnloadAsset(item.path, isForce);
		}
		contents.Remove(item.path);
		items.Remove(item);
	}

	public void UnloadAndStop(bool isForce = false)
	{
		Stop();
		Unload(isForce);
	}

	private void LoadNext()
	{
		foreach (Item item in items.ToArray())
		{
			if (!IsRunning || running.Count >= maxConnections)
			{
				return;
			}
			if (item.loaded || item.failed || item.token != null)
			{
				continue;
			}
			Launch(item);
		}
	}

	private void Launch(Item item)
	{
		AssetManager manager = Singleton<AssetManager>.Instance;
		if (item.isURL)
		{
			AssetType type = item.type ?? manager.GetPathType(item.path);
			item.token = manager.LoadURL(item.path, type, item.useAssetCache ?? false, AvoidBrowserCache);
		}
		else if (item.type == null && item.useAssetCache == null)
		{
			item.token = manager.LoadAsset(item.path);
		}
		else
		{
			AssetType type = item.type ?? manager.GetPathType(item.path);
			bool useCache = item.useAssetCache ?? manager.CheckNeedCache(type);
			item.token = manager.LoadAsset(item.path, type, useCache, null, ThreadPriority.Normal);
		}
		if (item.token == null)
		{
			Failed(item, "cannot load " + item.path);
			return;
		}
		running.Add(item);
		if (item.token.IsDone)
		{
			TokenDone(item.token);
			return;
		}
		item.token.OnComplete += TokenDone;
		item.token.OnError += TokenError;
		item.token.OnProgress += TokenProgress;
	}

	private void Detach(Item item)
	{
		if (item.token != null)
		{
			item.token.OnComplete -= TokenDone;
			item.token.OnError -= TokenError;
			item.token.OnProgress -= TokenProgress;
		}
	}

	private Item Find(IAssetToken token)
	{
		return running.Find(i => i.token == token);
	}

	private void TokenDone(IAssetToken token)
	{
		Item item = Find(token);
		if (item == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(token.Error))
		{
			TokenError(token, token.Error);
			return;
		}
		Detach(item);
		running.Remove(item);
		item.loaded = true;
		item.token = null;
		if (UseLoaderCache)
		{
			contents[item.path] = token.Content;
		}
		if (item.callback != null)
		{
			item.callback(token);
		}
		if (OnItemComplete != null)
		{
			OnItemComplete(item.path, token.Content);
		}
		ReportProgress();
		LoadNext();
		CheckFinish();
	}

	private void TokenError(IAssetToken token, string message)
	{
		Item item = Find(token);
		if (item != null)
		{
			Detach(item);
			running.Remove(item);
			Failed(item, message);
		}
	}

	private void Failed(Item item, string message)
	{
		item.token = null;
		item.failed = true;
		if (OnError != null)
		{
			OnError(item.path, message);
		}
		LoadNext();
		CheckFinish();
	}

	private void TokenProgress(IAssetToken token, float progress)
	{
		ReportProgress();
	}

	private void ReportProgress()
	{
		if (OnProgress == null || items.Count == 0)
		{
			return;
		}
		bool bySize = items.TrueForAll(i => i.size > 0);
		float total = 0f;
		float done = 0f;
		foreach (Item item in items)
		{
			float weight = bySize ? item.size : 1f;
			total += weight;
			if (item.loaded)
			{
				done += weight;
			}
			else if (item.token != null)
			{
				done += weight * Mathf.Clamp01(item.token.Progress);
			}
		}
		OnProgress(done / total);
	}

	/// <summary>
	/// Once nothing runs and nothing waits: all loaded ends the run with OnComplete; failed items
	/// end it without, for a later Start to retry.
	/// </summary>
	private void CheckFinish()
	{
		if (!IsRunning || running.Count > 0 || items.Exists(i => !i.loaded && !i.failed))
		{
			return;
		}
		IsRunning = false;
		if (IsDone)
		{
			if (OnProgress != null)
			{
				OnProgress(1f);
			}
			if (OnComplete != null)
			{
				OnComplete();
			}
		}
	}
}

using System.Collections.Generic;
using System;

/// <summary>
/// 資源版本資訊
/// </summary>
public class AssetVersionInfo
{
	/// <summary>
	/// 版本號
	/// </summary>
	private int version;

	/// <summary>
	/// 檔案與版本號對應表，key=檔案相對位置，value=檔案版本號
	/// </summary>
	private Dictionary<string, AssetFileInfo> fileMap;

	/// <summary>
	/// 遊戲版本
	/// </summary>
	public AssetVersionInfo(int version)
	{
		this.version = version;
		fileMap = new Dictionary<string, AssetFileInfo>(StringComparer.Ordinal);
	}

	/// <summary>
	/// 版本號
	/// </summary>
	public int Version{
		get{
			return version;
		}
	}

	/// <summary>
	/// 檔案版本對應表
	/// </summary>
	public Dictionary<string, AssetFileInfo> FileMap{
		get{
			return fileMap;
		}
	}

	/// <summary>
	/// 是否包含特定資源
	/// </summary>
	/// <param name="path">資源路徑</param>
	/// <returns></returns>
	public bool Contains(string path)
	{
		return fileMap.ContainsKey(path);
	}

	/// <summary>
	/// 加入多筆檔案資訊
	/// </summary>
	/// <param name="infoList">檔案資訊列表</param>
	public void AddFileInfos(List<AssetFileInfo> infoList)
	{
		if(infoList == null || infoList.Count == 0) return;

		foreach(AssetFileInfo info in infoList)
		{
			AddFileInfo(info);
		}
	}

	/// <summary>
	/// 加入檔案資訊
	/// </summary>
	/// <param name="info">檔案資訊</param>
	public void AddFileInfo(AssetFileInfo info)
	{
		if(fileMap.ContainsKey(info.Path))
		{
			UpdateFileInfo(info.Path, info.Version, info.Size, info.IsPatchFile);
		}
		else
		{
			fileMap.Add(info.Path, info);
		}
	}

	/// <summary>
	/// 加入檔案資訊
	/// </summary>
	/// <param name="path">檔案的相對路徑</param>
	/// <param name="version">版本號</param>
	/// <param name="size">檔案大小</param>
	/// <param name="isPatchFile">是否為修補檔</param>
	/// <returns></returns>
	public void AddFileInfo(string path, string version, int size, bool isPatchFile)
	{
		AssetFileInfo info = new AssetFileInfo();
		info.Path = path;
		info.Version = version;
		info.Size = size;
		info.IsPatchFile = isPatchFile;
		AddFileInfo(info);
	}

	/// <summary>
	/// 更新檔案資訊
	/// </summary>
	/// <param name="path">檔案的相對路徑</param>
	/// <param name="version">版本號</param>
	/// <param name="size">檔案大小</param>
	/// <param name="isPatchFile">是否為修補檔</param>
	/// <returns></returns>
	public void UpdateFileInfo(string path, string version, int size, bool isPatchFile)
	{
		// 不存在的檔案則不更新
		if(!fileMap.ContainsKey(path))
		{
			return;
		}

		AssetFileInfo info = fileMap[path];
		info.Version = version;
		info.Size = size;
		info.IsPatchFile = isPatchFile;
	}

	/// <summary>
	/// 刪掉檔案資訊
	/// </summary>
	/// <param name="path"></param>
	public void RemoveFileInfo(string path)
	{
		if(!fileMap.ContainsKey(path))
		{
			return;
		}
		fileMap.Remove(path);
	}

	/// <summary>
	/// 取得檔案資訊
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public AssetFileInfo GetFileInfo(string path)
	{
		if(!fileMap.ContainsKey(path)) return null;

		return fileMap[path];
	}

	/// <summary>
	/// 取得檔案資訊表
	/// </summary>
	/// <returns></returns>
	public AssetFileInfo[] ListAssetFileInfo()
	{
		List<AssetFileInfo> list = new List<AssetFileInfo>();
		foreach(KeyValuePair<string, AssetFileInfo> pair in fileMap)
		{
			list.Add(pair.Value);
		}
		return list.ToArray();
	}

	/// <summary>
	/// 複製資訊
	/// </summary>
	public AssetVersionInfo Clone()
	{
		AssetVersionInfo info = new AssetVersionInfo(version);
		foreach(KeyValuePair<string, AssetFileInfo> pair in fileMap)
		{
			info.AddFileInfo(pair.Value.Path, pair.Value.Version, pair.Value.Size, pair.Value.IsPatchFile);
		}
		return info;
	}

	/// <summary>
	/// 差異資訊
	/// </summary>
	/// <param name="info1"></param>
	/// <param name="info2"></param>
	/// <returns></returns>
	public static AssetVersionInfo Diff(AssetVersionInfo info1, AssetVersionInfo info2)
	{
		// 確保 info1 是舊版
		if(info1.version > info2.version){
			AssetVersionInfo temp = info1;
			info1 = info2;
			info2 = temp;
		}

		// 差異是使用伺服器端上的版本
		AssetVersionInfo difference = new AssetVersionInfo(info2.version);
		foreach(KeyValuePair<string, AssetFileInfo> pair in info2.fileMap)
		{
        		if(!info1.fileMap.ContainsKey(pair.Key) || 
				info1.fileMap[pair.Key].Version != pair.Value.Version ||
				info1.fileMap[pair.Key].Size != pair.Value.Size){
				difference.AddFileInfo(pair.Key, pair.Value.Version, pair.Value.Size, pair.Value.IsPatchFile);
			}
		}		
		return difference;
	}

	/// <summary>
	/// 合併資訊
	/// </summary>
	/// <param name="info1"></param>
	/// <param name="info2"></param>
	/// <returns></returns>
	public static AssetVersionInfo Merge(AssetVersionInfo info1, AssetVersionInfo info2)
	{
		if(info1.version > info2.version){
			AssetVersionInfo temp = info1;
			info1 = info2;
			info2 = temp;
		}

		AssetVersionInfo info = info1.Clone();
		// The merged list takes the newer version number and starts from a deep copy of the older
		// entries.
		info.version = info2.Version;

		foreach(KeyValuePair<string, AssetFileInfo> pair in info2.fileMap)
		{
			if(!info.fileMap.ContainsKey(pair.Key))
			{
				info.AddFileInfo(pair.Key, pair.Value.Version, pair.Value.Size, pair.Value.IsPatchFile);
			}
			else{
				// The newer entry replaces the older object itself rather than copying into it, so
				// the merged list shares that AssetFileInfo with info2.
				info.fileMap[pair.Key] = pair.Value;
			}
		}

		return info;
	}
}

/// <summary>
/// 檔案資訊
/// </summary>
public class AssetFileInfo
{
	/// <summary>
	/// 相對路徑
	/// </summary>
	public string Path;

	/// <summary>
	/// 版本號
	/// </summary>
	public string Version;

	/// <summary>
	/// 檔案大小
	/// </summary>
	public int Size;

	/// <summary>
	/// 檔案是否是可以更新內容的檔案，可以在不重整頁面的狀況下暫時使用新檔案
	/// </summary>
	public bool IsPatchFile;
}

/*
 * Collects prefab paths for a battle, loads them through the inherited MultiLoader, passes each
 * loaded asset to DnmAIModule.OnGetAssetToken, and later unloads them. AssetLoadPrefab attaches
 * three handlers and starts the load. OnCompletePrefab detaches them and sets m_bPreLoadEnd, which
 * callers can poll. ClearPrefab removes the pooled prefabs and unloads the assets for the
 * collected paths, then drops the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BatchLoader : MultiLoader
{
    public List<string> m_ListPrefabPath;
    public bool m_bPreLoadEnd;
    public BatchLoader()
    {
        m_ListPrefabPath = new List<string>();
        m_bPreLoadEnd = false;
    }

    /// <summary>
    /// 增加怪物
    /// </summary>
    /// <param name="nCreFullID"></param>
    public void AddEnemyPath(int nCreFullID)
    {
        DnmAI.DnmAIModule.AddExtraModelRes(nCreFullID, m_ListPrefabPath);
    }

    /// <summary>
    /// 将资源放到资源池待取
    /// </summary>
    public bool AssetLoadPrefab(List<string> ListResPath)
    {
        if (ListResPath == null)
        {
            return false;
        }
        if (ListResPath.Count <= 0)
        {
            return false;
        }
        // The handlers stay attached until OnCompletePrefab removes them, so a second call made
        // before completion attaches a second copy of each.
        this.OnComplete += this.OnCompletePrefab;
        this.OnError += this.OnErrorPrefab;
        this.OnItemComplete += this.OnGetAssetToken;
        for (int i = 0; i < ListResPath.Count; i++)
        {
            string sName = ListResPath[i];
            if (string.IsNullOrEmpty(sName))
            {
                continue;
            }
            this.AddRelativePath(sName);
        }
        this.UseLoaderCache = false;
        this.Start((byte)5);
        // true means the load has started, not that it has finished; m_bPreLoadEnd reports
        // completion.
        return true;
    }

    public void OnCompletePrefab()
    {
        this.OnComplete -= this.OnCompletePrefab;
        this.OnError -= this.OnErrorPrefab;
        this.OnItemComplete -= this.OnGetAssetToken;
        m_bPreLoadEnd = true;
    }

    public void OnErrorPrefab(string sPath, string sMsg)
    {
        if (string.IsNullOrEmpty(sMsg))
        {
            sMsg = "Unknow!!!";
        }
        Debug.Log(string.Format("OnErrorPrefab = {0}", sMsg));
    }

    public void OnGetAssetToken(string sPath, object GetContent)
    {
        Singleton<DnmAI.DnmAIModule>.Instance.OnGetAssetToken(sPath, GetContent);
    }

    public void ClearPrefab(List<string> excludePaths = null)
    {
        if (m_ListPrefabPath == null)
        {
            return;
        }
        string sFlag = "/.";
        for (int i = 0; i < m_ListPrefabPath.Count; i++)
        {
            if (string.IsNullOrEmpty(m_ListPrefabPath[i]))
            {
                continue;
            }

            // Excluded paths keep their pooled prefab and their asset, but the Clear below still
            // drops them from the list.
            if (excludePaths != null && excludePaths.Contains(m_ListPrefabPath[i]))
            {
                continue;
            }

            // The path is split on both '/' and '.', and the second-to-last piece names the pool
            // entry. "Prefab/Monster/M01.prefab" gives Prefab, Monster, M01, prefab, so M01 is
            // removed. A path with two or fewer pieces, such as "M01.prefab", is skipped and not
            // unloaded.
            string[] strNames = m_ListPrefabPath[i].Split(sFlag.ToCharArray());
            if (strNames == null)
            {
                continue;
            }
            int nValue = strNames.Length;
            if (nValue <= 2)
            {
                continue;
            }
            Singleton<ObjectPoolManager>.Instance.DelPrefab(strNames[nValue - 2]);
            Singleton<AssetManager>.Instance.UnloadAsset(m_ListPrefabPath[i], true);
        }
        m_ListPrefabPath.Clear();
        // The list becomes null, so any later ClearPrefab returns at once.
        m_ListPrefabPath = null;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}

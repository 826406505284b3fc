/*
 * Keeps two shared stores: fixed-size pools of inactive GameObject instances parented under this
 * singleton, and a string-keyed cache of loaded assets such as prefabs and animation clips. Init
 * runs once, from Awake, building a pool for each inspector entry and registering its prefab under
 * the pool name. Callers take the first inactive instance from a pool, activate it themselves, and
 * hand it back through RetrieveObject, which re-parents and deactivates it. Objects queued for
 * deferred destruction are destroyed together one second after being queued.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class ObjectPoolManager : Singleton<ObjectPoolManager>
{
    // Object pooling array
    public ObjectPoolInfo[]	objectPoolInfo;

    // Key = Pool name, Value = Array of game object pointers to pool
    protected Dictionary<string, GameObject[]> objectPools = null;
    protected Dictionary<string, Object> m_DicPrefab = null;
    protected Dictionary<string, Object> m_DicAudio = null;
    protected List<GameObject> m_ListDestory = null;
    protected bool m_bInit = false;
    /// <summary>
    /// Init moves this object here, so every pooled child sits at -9999 on each axis while parked.
    /// </summary>
    protected Vector3 stackPosition = new Vector3(-9999f, -9999f, -9999f);

    private Transform cachedTransform;
    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }

            return cachedTransform;
        }
    }

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        if (m_bInit)
        {
            return;
        }

        m_DicPrefab = new Dictionary<string, Object>();
        m_DicAudio = new Dictionary<string, Object>();
        // Pool names are compared ordinally, so lookups are case-sensitive and
        // culture-independent.
        objectPools = new Dictionary<string, GameObject[]>(StringComparer.Ordinal);
        m_ListDestory = new List<GameObject>();
        transform.position = stackPosition;

        // A repeated pool name logs and creates no second pool, and the prefab cache keeps the
        // first prefab registered under a name.
        foreach (ObjectPoolInfo info in objectPoolInfo)
        {
            CreateObjectPool(info.poolName, info.prefab, info.maxInstanceCount);

            bool bContains = m_DicPrefab.ContainsKey(info.poolName);
            if (!bContains)
            {
                m_DicPrefab.Add(info.poolName, info.prefab);
            }
        }

        m_bInit = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (objectPools != null)
        {
            foreach (KeyValuePair<string, GameObject[]> t in objectPools)
            {
                int leng = t.Value.Length;
                for (int i = 0; i < leng; ++i)
                {
                    if (t.Value[i] != null)
                    {
                        DestroyImmediate(t.Value[i]);
                    }
                }
            }
        }
        objectPools = null;
    }

    // Create a new pool
    public bool CreateObjectPool(string poolName, GameObject prefab, int maximumInstanceCount)
    {
        // An existing name returns false and leaves its pool untouched; the array size set below
        // is fixed, so a pool never holds more than maximumInstanceCount instances.
        if (objectPools.ContainsKey(poolName))
        {
            Debug.Log("Pool " + poolName + " has been created before alraedy!");
            return false;
        }

        GameObject[] newPool = new GameObject[maximumInstanceCount];

        // Store all our objects in side the pool in correct place
        for (int i = 0; i < maximumInstanceCount; i++)
        {
            // Instances are created inactive under this object, so they count as available
            // straight away.
            newPool[i] = NGUITools.AddChild(gameObject, prefab);
            NGUITools.SetActive(newPool[i], false);
        }

        // Store pool in our global pool list		
        objectPools.Add(poolName, newPool);		

        return true;		
    }

    // Destory all the objects in the pool
    public void ClearObjectPool(string poolName)
    {
        if (!objectPools.ContainsKey(poolName))
        {
            Debug.Log("Pool " + poolName + " does not exist!");
            return;
        }

        for (int i = 0; i < objectPools[poolName].Length; i++)
        {
            if (objectPools[poolName][i] != null)
            {
                DestroyImmediate(objectPools[poolName][i]);
            }
        }

        objectPools.Remove(poolName);

        // Runs on every call, so clearing several pools in a row repeats both the asset unload and
        // a full garbage collection.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

    }

    public GameObject GetNextAvailableInstanceFromPool(string poolName)
    {
        if (!objectPools.ContainsKey(poolName))
        {
            Debug.Log("Pool " + poolName + " does not exist!");
            return null;
        }

        // Slots emptied by destruction elsewhere are skipped. The returned instance is not
        // activated here, so two calls without activating it return the same object.
        for (int i = 0; i < objectPools[poolName].Length; i++)
        {
            if (objectPools[poolName][i] == null)
            {
                continue;
            }

            if (!objectPools[poolName][i].activeInHierarchy)
            {
                return objectPools[poolName][i];
            }
        }

        Debug.Log("No available instances in pool " + poolName);
        return null;
    }

    public void RetrieveObject(GameObject theObject)
    {
        if (theObject == null)
        {
            return;
        }

        if (theObject.transform == null)
        {
            return;
        }

        // Re-parenting under the pool root and deactivating is what makes the object available
        // again; it is not checked against any pool.
        theObject.transform.parent = CachedTransform;
		
		NGUITools.SetActive(theObject, false);
    }

    public bool IsPoolExist(string sPoolName)
    {
        if (string.IsNullOrEmpty(sPoolName))
        {
            return false;
        }

        if (! objectPools.ContainsKey(sPoolName))
        {
            return false;
        }

        return true;
    }

    public bool IsPrefabExist(string sPrefab)
    {
        if (string.IsNullOrEmpty(sPrefab))
        {
            return false;
        }

        // Before Init the cache is null, so every lookup reports false.
        if (m_DicPrefab == null)
        {
            return false;
        }

        bool bResult = m_DicPrefab.ContainsKey(sPrefab);

        return bResult;
    }

    public bool AddPrefabFromResMgr<T>(string sPrefab, string sPath, string sAdd = "") where T : Object
    {
        if (string.IsNullOrEmpty(sPrefab))
        {
            return false;
        }

        // The cache key is sPrefab plus sAdd, while the load path is sPath plus sPrefab only:
        // sPrefab Hero, sPath Prefabs/ and sAdd _UI load Prefabs/Hero and store it as Hero_UI.
        StringBuilder sb = new StringBuilder(sPrefab);
        if (!string.IsNullOrEmpty(sAdd))
        {
            sb.Append(sAdd);
        }

        bool bExist = IsPrefabExist(sb.ToString());
        if (bExist)
        {
            return false;
        }

        StringBuilder sbPath = new StringBuilder();
        sbPath.Append(sPath);
        sbPath.Append(sPrefab);
        // The result is cast with as, so an asset of another type returns false like a failed
        // load.
        T t = ResourcesManager.LoadPreRes(sbPath.ToString()) as T;
        if (t == null)
        {
            return false;
        }

        m_DicPrefab.Add(sb.ToString(), t);

        return true;
    }

    public bool AddPrefab(string sPrefabKey, Object prefab)
    {
        if (prefab == null)
        {
            return false;
        }
        if (string.IsNullOrEmpty(sPrefabKey))
        {
            return false;
        }

        // An existing key is never overwritten; the first asset registered under a name wins.
        bool bExist = IsPrefabExist(sPrefabKey);
        if (bExist)
        {
            return false;
        }

        m_DicPrefab.Add(sPrefabKey, prefab);

        return true;
    }

    public T GetPrefab<T>(string sPrefab) where T : Object
    {
        bool bExist = IsPrefabExist(sPrefab);
        if (!bExist)
        {
            return null;
        }
        // Returns null when the stored asset is not a T.
        return m_DicPrefab[sPrefab] as T;
    }

    public void DelPrefab(string sPrefab)
    {
        bool bExist = IsPrefabExist(sPrefab);
        if (!bExist)
        {
            return;
        }

        m_DicPrefab[sPrefab] = null;

        m_DicPrefab.Remove(sPrefab);
    }

    public bool AddChildInPool(string poolName, GameObject prefab)
    {
        if (prefab == null)
        {
            return false;
        }
        if (string.IsNullOrEmpty(poolName))
        {
            return false;
        }

        // An unknown pool is created with a single instance; a known pool only refills its first
        // empty slot and returns false when none is empty.
        if (!objectPools.ContainsKey(poolName))
        {
            bool bResult = CreateObjectPool(poolName, prefab, 1);
            return bResult;
        }

        for (int i = 0; i < objectPools[poolName].Length; i++)
        {
            if (objectPools[poolName][i] == null)
            {
                GameObject temp = NGUITools.AddChild(gameObject, prefab);
                if (temp == null)
                {
                    continue;
                }

                NGUITools.SetActive(temp, false);

                objectPools[poolName][i] = temp;

                return true;
            }
        }

        return false;
    }

    public void AddInDestoryList(GameObject Obj)
    {
        if (Obj == null)
        {
            return;
        }

        m_ListDestory.Add(Obj);

        // Each call schedules its own flush, so objects queued within a second are destroyed by
        // the first flush and later flushes find the list empty.
        Invoke("DoDestoryObj", 1f);
    }

    public void DoDestoryObj()
    {
        if (m_ListDestory.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < m_ListDestory.Count; ++i)
        {
            ComMethod.SafeDestory(m_ListDestory[i]);
            m_ListDestory[i] = null;
        }

        m_ListDestory.Clear();

        // Released assets are unloaded after every non-empty flush.
        Resources.UnloadUnusedAssets();
    }
}

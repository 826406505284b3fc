/*
 * Keeps instances of one prefab under a container transform so they can be reused instead of
 * re-created. Objects move between a free list and a used list: Allocate pre-fills the free list,
 * RetrieveObject activates a free or new instance and marks it used, and RecycleObject or
 * RecycleAll deactivate objects and return them to the free list. When the container is inactive
 * in the hierarchy, recycled objects are destroyed instead, and Clean destroys everything in both
 * lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameObjectPool
{
	//-----------------------------------
	// Properties
	//-----------------------------------	
	private List<GameObject> usedItems;
	private List<GameObject> freeItems;
	private GameObject prefab;
	private Transform container;
	
	#region Initialize
	//-----------------------------------
	// Constructor
	//-----------------------------------		
	public GameObjectPool(GameObject prefab,Transform container)
	{
		this.prefab = prefab;
		this.container = container;
		
		usedItems = new List<GameObject>();
		freeItems = new List<GameObject>();
	}
	#endregion
	
	#region Getter / Setter
	//-----------------------------------
	// Properties
	//-----------------------------------		
	public int Size	{ get { return freeItems.Count; } }
	
	/// <summary>
	/// Size counts idle objects only; the pool's total is Size plus Usage.
	/// </summary>
	public int Usage { get { return usedItems.Count; } }
	#endregion

	#region Public Functions
	//-----------------------------------
	// Functions
	//-----------------------------------		
	/// <summary>
	/// 分配暫存區
	/// </summary>
	public void Allocate(int size)
	{
		for(int i = 0;i<size;i++)
		{
			freeItems.Add(CreateObject());
		}
	}
	
	/// <summary>
	/// 建立物件
	/// </summary>	
	private GameObject CreateObject() 
	{
		GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if(obj!=null)
		{
			Transform trans = obj.transform;
			// Setting the parent keeps the world position, so the prefab's local position and
			// scale are saved first and restored afterwards, keeping them relative to the
			// container.
			Vector3 scale = trans.localScale;
			Vector3 position = trans.localPosition;
			trans.parent = container;
			trans.localPosition = position;
			trans.localScale = scale;
			obj.SetActive(false);
		}
		return obj;
	}
	
	/// <summary>
	/// 取得可用物件
	/// </summary>
	public GameObject RetrieveObject() 
	{
		// 有暫存區物件可用
		GameObject obj;
		if(freeItems.Count > 0) 
		{
			// 取得暫存區最後一個
			int position = freeItems.Count-1;
			// Taking the last element avoids shifting the rest of the list.
			obj = freeItems[position];
			freeItems.RemoveAt(position);
		}
		// 無可用物件，建立一個
		else 
		{
			obj = CreateObject();
		}
		
		obj.SetActive(true);
		usedItems.Add(obj);
		return obj;
	}
	
	private void resetObject(GameObject obj)
	{
		obj.transform.parent = container;
		obj.SetActive(false);
	}
	
	/// <summary>
	/// 回收指定物件
	/// </summary>
	public void RecycleObject(GameObject obj) 
	{
		if(obj == null) {
			return;
		}

		// 列入正在使用中
		int position = usedItems.IndexOf(obj);
		// An object not found in the used list still goes through the recycling below.
		if(position != -1) 
		{
			// 從使用中移除
			usedItems.RemoveAt(position);
		}
		
		// 轉移到暫存區
		if(container.gameObject.activeInHierarchy)
		{
			resetObject(obj);
			freeItems.Add(obj);
		}
		else
		{
			DestroyObject(obj);
		}
	}
	
	/// <summary>
	/// 回收全部物件
	/// </summary>
	public void RecycleAll() 
	{
		if(container.gameObject.activeInHierarchy)
		{
			foreach(GameObject item in usedItems)
			{
				resetObject(item);
			}
			freeItems.AddRange(usedItems);
		}
		else
		{
			foreach(GameObject item in usedItems)
			{
				DestroyObject(item);
			}
		}
		usedItems = new List<GameObject>(); 
	}
	
	/// <summary>
	/// 列出所有已使用的物件
	/// </summary>
	public GameObject[] ListUsedItems()
	{
		return usedItems.ToArray();
	}

	/// <summary>
	/// Clean this instance.
	/// </summary>
	public void Clean() 
	{
		foreach(GameObject item in usedItems)
		{
			DestroyObject(item);
		}
		
		foreach(GameObject item in freeItems)
		{
			DestroyObject(item);
		}
		
		usedItems = new List<GameObject>();
		freeItems = new List<GameObject>();
	}
	
	/// <summary>
	/// 刪除物件
	/// </summary>
	private void DestroyObject(GameObject obj)
	{
		if(obj==null)
		{
			return;
		}
		
		// Destroy is deferred and meant for play mode; outside play mode, as in editor scripts,
		// DestroyImmediate is needed.
		if(Application.isPlaying)
		{
			UnityEngine.Object.Destroy(obj);
		}
		else
		{
            UnityEngine.Object.DestroyImmediate(obj);
		}
	}
	#endregion	
}

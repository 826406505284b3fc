/*
 * Queues popups with a start delay and shows each one by taking an icon from a GameObjectPool
 * built from IconPrefab. Popup adds a PopupData to a pending list. Update counts delays down and
 * hands due entries to ShowPopup. The icon reports back through RecycleHandler, which returns it
 * to the pool. OnPopupCompleted fires for each icon, and OnAllCompleted fires once nothing is
 * pending or on screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupIconManager : MonoBehaviour {
	
	public  GameObject IconPrefab;
	
	private GameObjectPool 	pool;
	private List<PopupData> popupList;
	
	public int 		PopupNum 	{	get { return pool.Usage;	} }
	/// <summary>
	/// True while icons are on screen or entries are still waiting out their delay.
	/// </summary>
	public bool 	IsPlaying 	{	get { return pool.Usage > 0 || (popupList != null && popupList.Count >0);}}
	
	public bool 	IsInitialized {
		get { return pool != null; }
	}
	
	public event Action OnAllCompleted;
	public event Action<AbstractPopupIcon> OnPopupCompleted;
	
	
	#region	Unity Functions
	
	void Awake() {
		Initialize();
	}
	
	void Update() {
		if(popupList != null) {
			float deltaTime = Time.deltaTime;
			int len =  popupList.Count;
			// Walks backwards so RemoveAt does not shift entries that have not been visited yet.
			// For example, delay 0.5 with 0.3-second frames leaves 0.2, then -0.1, so the popup
			// shows on the second frame.
			for(int i=len-1; i>=0; i--) {
				PopupData popData = popupList[i];
				popData.Delay -= deltaTime;
				if(popData.Delay <= 0) {
					popupList.RemoveAt(i);
					ShowPopup(popData);
				}
			}
			
			if(popupList.Count == 0) {
				popupList = null;
			}
		}
	}
	
	void OnDestroy() {
		Clean();
	}
	#endregion
	
	
	#region privates Functions

	protected virtual void Initialize () {
		
		if(IsInitialized) 	{ return;}
		
		popupList = new List<PopupData>();
		pool = new GameObjectPool(IconPrefab, transform);
	}
	
	private void ShowPopup(PopupData popData) {
		AbstractPopupIcon temp = pool.RetrieveObject().GetComponent<AbstractPopupIcon>();
		temp.transform.localPosition = popData.Position;
		temp.Show(popData.Data, popData.Duration, RecycleHandler);
	}
	
	#endregion
	
	#region	Public Functions
	
	public void Popup(object data, float duration, float delay) {
		Popup(data, duration, delay, Vector3.zero);
	}
	
	public void Popup (object data, float duration, float delay, Vector3 pos) {
		// Calls made before Awake has run Initialize are dropped.
		if(IsInitialized == false) {
			return ;
		}
		
		PopupData popData = new PopupData(); 
		popData.Duration = duration;
		popData.Delay = delay;
		popData.Position = pos;
		popData.Data = data;
		
		if(popupList == null) {
			popupList = new List<PopupData>();
		}
		
		popupList.Add(popData);
		
	}
	
	
	public void RemoveAll() {
		
		if(IsInitialized == false) {
			return;
		}
		
		popupList = null;
		
		foreach(GameObject var in pool.ListUsedItems()) {
			AbstractPopupIcon temp = var.GetComponent<AbstractPopupIcon>();
			temp.Clean();
		}
		
		pool.RecycleAll();
	}
	
	public void Clean() {
		RemoveAll();
		pool.Clean();
	}
		
	#endregion 
	
	
	#region Handler Functions
	
	private void RecycleHandler(AbstractPopupIcon target) {
		if(OnPopupCompleted != null) {
			// Listeners see the icon before Clean resets it and before it goes back to the pool.
			OnPopupCompleted(target);
		}
		target.Clean();
		pool.RecycleObject(target.gameObject);
		
		if(IsPlaying == false) {
			if(OnAllCompleted != null) {
				OnAllCompleted();
			}
		}
	}

	#endregion
}

public class PopupData {
	public float		Duration;
	public float		Delay;
	public Vector3		Position;
	public object 		Data;
}

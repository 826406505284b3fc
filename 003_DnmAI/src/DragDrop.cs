/*
 * Runs one drag at a time: StartDrag clones a surface object as a child of this object and stores
 * the payload in a DragData, then Update moves the surface to the last touch while UIHelper
 * reports a press. On release, the collider from UICamera.lastHit receives DropFunction by
 * SendMessage with the payload only. OnDrop listeners then get the whole DragData, and the surface
 * is destroyed.
 */
using UnityEngine;
using System;

public class DragDropManager : MonoBehaviour {
	
	public  string 			DropFunction = "OnItemDrop";
	public event System.Action<DragData>			OnDrop;
	
	
	private static DragDropManager instance;
	
	private DragData         dragingData;
	private Transform		dragingTrans;
	
	private Transform 		cachedTransform;
	
	
	#region	Properties
	
	public static DragDropManager Instance {
		get {
			if(instance == null) {
				instance = FindObjectOfType(typeof(DragDropManager)) as DragDropManager;
			}
			return instance;
		}
	}
	
	public bool IsDraging {
		get { return dragingTrans != null;}
	}
	
	#endregion
	
	
	
	#region Unity Functions
	
	void Awake () {
		cachedTransform = transform;
	}
	
	void Update() {
		if(IsDraging == false) {
			return ;
		}
		
		if(UIHelper.IsPressed) {
			DragSurface();
		} else {
			// Must run before StopDrag, because StopDrag nulls the dragingData that drop reads.
			drop();
			StopDrag ();
		}
	}
	
	#endregion
	
	
	#region	Private Functions
	
	void drop () {
		Collider collider = UICamera.lastHit.collider;
		if(collider != null) {
			collider.gameObject.SendMessage(DropFunction, dragingData.Data, SendMessageOptions.DontRequireReceiver);		
		}
		
		if(OnDrop != null) {
			OnDrop(dragingData);
		}
		
	}

	#endregion
	
	
	#region Public Functions

	public void StartDrag(object data, GameObject surface, float offsetX = 0, float offsetY = 0) {
		// A drag already in progress is discarded without any drop being delivered.
		if(IsDraging) {
			StopDrag();
		}
		
		dragingData = new DragData();
		dragingData.Data = data;
		dragingData.OffsetX = offsetX;
		dragingData.OffsetY = offsetY;
		
		dragingTrans = NGUITools.AddChild(gameObject, surface).transform;
		
		DragSurface();
	}

	void DragSurface () {
		Vector3 pos = UIHelper.ScreenToWorld(UICamera.lastTouchPosition, cachedTransform);
		
		pos.x += dragingData.OffsetX;
		pos.y += dragingData.OffsetY;
		// Offsets shift the surface away from the touch point; for example, OffsetY 20 places it
		// 20 units higher in y. z is forced to 0.
		pos.z = 0;
		
		dragingTrans.localPosition = pos;
	}
	
	public void StopDrag() {
		if(dragingTrans != null) {
			NGUITools.Destroy(dragingTrans.gameObject);
			dragingTrans = null;
		}
		dragingData = null;
	}
	
	#endregion
}

public class DragData {
	public float	OffsetX;
	public float	OffsetY;
	public object 	Data;
}

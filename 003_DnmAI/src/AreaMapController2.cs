/*
 * Loads a world's map prefab into a scroll view and centres it on the player's area. OnShow
 * unloads any previous map and resolves the world from a WorldItem or a world ID. OnShowLater
 * starts the asset load, and LoadImageCompleteHandler instantiates the map, collects its
 * AreaController children and picks the area to focus. ShowEndEvent reports whether loading
 * succeeded, SelectAreaEvent passes on clicks on available areas, and createdEndEvent fires after
 * the focused area's creation animation ends, or at once when none plays. UnloadMap undoes the
 * load on show, hide, reset and destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AreaMapController2 : UIView {
	
	public UIScrollView scrollView;
	
	private GameObject currentMap;

	private WorldItem currentWorld;

	private List<AreaController> areaList;

	private Vector3 defaultPanelPos;

	private AreaItem currentArea;
	
	private IAssetToken loadingToken;

	public event Action<AreaItem> SelectAreaEvent;

	public event Action<bool> ShowEndEvent;

	public bool isLoadingMap {
		// True from LoadMap until the load completes, fails or is stopped.
		get { return loadingToken != null; }
	}

	protected override void Awake() {
		base.Awake();
		
		defaultPanelPos = scrollView.panel.cachedTransform.localPosition;
	}

	protected override void OnShow(object data) {
		// Runs before currentWorld is replaced so that the previous world's map asset is the one
		// unloaded.
		UnloadMap();
		
		if (data is WorldItem) {
			currentWorld = (WorldItem)data;
		}
		else if (data is int) {
			currentWorld = ModuleBase<WorldModule>.Instance.FindWorldByID((int)data);
		}
	}

	protected override void OnShowLater() {
		LoadMap();
	}

	protected override void OnHideLater() {
		UnloadMap();

		currentWorld = null;
	}
	
	private void LoadMap() {
		if (currentWorld != null) {
			loadingToken = Singleton<AssetManager>.Instance.LoadAsset(AssetHelper.GetMapPath(currentWorld.DataRef.s_MODEL_ID));
			loadingToken.OnComplete += LoadImageCompleteHandler;
			loadingToken.OnError += ErrorHandler;
		}
	}
	
	private void ErrorHandler(IAssetToken token, string msg) {
		loadingToken.OnComplete -= LoadImageCompleteHandler;
		loadingToken.OnError -= ErrorHandler;
		loadingToken = null;
		
		if (ShowEndEvent != null) {
			ShowEndEvent(false);
		}
	}

	/// <summary>
	/// Reached by SendMessageUpwards from the area markers; the view scrolls to any clicked area
	/// but raises SelectAreaEvent only for available ones.
	/// </summary>
	private void OnAreaUnitClick(object data) {
		AreaItem item = (AreaItem)data;
		
		if (item.IsAvaiable && SelectAreaEvent != null) {
			SelectAreaEvent(item);
		}
		
		MoveToArea(item);
	}

	private void UnloadMap() {
		if (loadingToken != null) {
			Singleton<AssetManager>.Instance.Stop(loadingToken);
			loadingToken.OnComplete -= LoadImageCompleteHandler;
			loadingToken.OnError -= ErrorHandler;
			loadingToken = null;
		}
		
		if (currentWorld != null && AssetManager.IsAvaiable) {
			Singleton<AssetManager>.Instance.UnloadAsset(AssetHelper.GetMapPath(currentWorld.DataRef.s_MODEL_ID));
		}
		
		if (currentMap != null) {
			NGUITools.Destroy(currentMap);
			currentMap = null;
		}

		areaList = null;
	}

	private void MoveToArea(AreaItem item) {
		if (item == null) {
			return;
		}
		AreaController area = FindAreaByID(item.LocationID);
		
		if (area == null) {
			return;
		}

		// Restores the panel to its Awake position with no clip offset so the move below starts
		// from a fixed origin.
		scrollView.ResetPosition();
		
		scrollView.panel.cachedTransform.localPosition = defaultPanelPos;
		scrollView.panel.clipOffset = Vector3.zero;
		
		// Moving by the negated local position brings the area to the panel origin: an area at
		// (300, -120, 5) gives a move of (-300, 120, 0). RestrictWithinBounds then clamps the view
		// inside the map.
		Vector3 pos = area.transform.localPosition * -1;
		pos.z = 0;
		scrollView.MoveRelative(pos);
		scrollView.RestrictWithinBounds(true);
	}
	
	public AreaController FindAreaByID(int id) {
		if (areaList == null) {
			return null;
		}
		
		foreach (AreaController ac in areaList) {
			if (ac.areaID == id) {
				return ac;
			}
		}
		
		return null;
	}
	
	public event Action<AreaItem> createdEndEvent;
	
	private void LoadImageCompleteHandler(IAssetToken token) {
		// A null prefab goes through ErrorHandler, which unsubscribes and reports failure.
		GameObject prefab = loadingToken.Content as GameObject;
		if (prefab == null) {
			ErrorHandler(null, "Prefab not found");
			return;
		}
		
		loadingToken.OnComplete -= LoadImageCompleteHandler;
		loadingToken.OnError -= ErrorHandler;
		loadingToken = null;
		
		currentMap = NGUITools.AddChild(scrollView.gameObject, prefab);
		
		GameObject texture = currentMap.FindInChild("Texture");

		areaList = new List<AreaController>();
		Transform mat = currentMap.transform;
		int count = mat.childCount;
		// Only direct children of the map are scanned for areas.
		for (int i = 0; i < count; ++i) {
			AreaController ac = mat.GetChild(i).GetComponent<AreaController>();
			if (ac != null) {
				if (ac.GetComponent<DNMButtonEffect>() == null) {
					ac.gameObject.AddComponent<DNMButtonEffect>();
				}
				areaList.Add(ac);
			}
		}
		
		currentArea = ModuleBase<WorldModule>.Instance.LastArea;
		
		// Falls back to the world's last available area and saves it as LastArea; with none, no
		// area is focused and createdEndEvent is not raised.
		if (!currentWorld.Contains(currentArea)) {
			AreaItem target = currentWorld.FindLastAvaiable();
			if (target != null) {
				currentArea = target;
				ModuleBase<WorldModule>.Instance.UpdateLastArea(currentArea);
			}
			else {
				currentArea = null;
			}
		}
		
		if (currentArea != null) {
			MoveToArea(currentArea);
			
			AreaController ac = FindAreaByID(currentArea.LocationID);
			// Only an available area not yet created plays its animation; it is marked created
			// first so the animation plays once.
			if (ac != null && currentArea.IsAvaiable && !currentArea.IsCreated) {
				currentArea.IsCreated = true;
				ac.UpdateInfo();
				ac.PlayCreateEffect(CreateAreaEndHandler);
			}
			else {
				CreateAreaEndHandler();
			}
		}
		
		// Raised as soon as the map is built, before any creation animation ends.
		if (ShowEndEvent != null) {
			ShowEndEvent(true);
		}
	}
	
	protected override void OnReset() {
		UnloadMap();

		currentWorld = null;
		
		base.OnReset();
	}
	
	private void OnDestroy() {
		UnloadMap();
		currentWorld = null;
	}
	
	private void CreateAreaEndHandler() {
		if (createdEndEvent != null) {
			createdEndEvent(ModuleBase<WorldModule>.Instance.LastArea);
		}
	}
}

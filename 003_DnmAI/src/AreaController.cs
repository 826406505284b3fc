/*
 * Drives one area marker on the world map: a status mark and bonus icon placed under its
 * background, plus a creation animation. Awake gives each child of pointGroup a scale tween and
 * measures the background. UpdateInfo looks up the area by areaID, shows or hides infoGroup, and
 * creates the mark and bonus views from Resources on first need before refreshing them.
 * PlayCreateEffect chains the point tweens before a parallel fade-in, effect and mark animation,
 * then calls back. Clicks send OnAreaUnitClick up the hierarchy with the area.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DivinaMProtocol.Common;

public class AreaController : MonoBehaviour {
	
	public const string FX_CREATE = "DS_MAP_FX_02";

	private const string AREA_MARK_PATH = "AreaMark";

	private const string AREA_BONUS_PATH = "AreaBonus";
	
	public int areaID;

	public GameObject pointGroup;

	public GameObject infoGroup;

	public UISprite background;

	private AreaItem currentArea;

	private List<TweenOperation> tweenList;

	private bool started;
	
	private AreaBonusController areaBonusView;
	
	private AreaMarkController areaMarkView;
	
	private IOperation createEffect;
	
	private Bounds backgroundBounds;
	
	private Action createCallback;
	
	private void Awake() {
		tweenList = new List<TweenOperation>();
		if (pointGroup != null) {
			Transform pt = pointGroup.transform;
			int count = pt.childCount;
			for (int i = 0; i < count; ++i) {
				GameObject obj = pt.GetChild(i).gameObject;
				// Each point grows from zero to full scale in 0.2 s; PlayCreateEffect later plays
				// these tweens one after another.
				TweenScale tween = obj.AddComponent<TweenScale>();
				tween.duration = 0.2f;
				tween.from = Vector3.zero;
				tween.to = Vector3.one;
				
				tweenList.Add(new TweenOperation(tween));
			}
		}
		
		// The bounds are relative to the background itself; the mark and bonus views are placed at
		// their horizontal center and bottom edge.
		backgroundBounds = NGUIMath.CalculateRelativeWidgetBounds(background.transform, background.transform);
	}

	private void OnEnable() {
		// The first OnEnable comes before Start, so this flag leaves the first refresh to Start
		// and refreshes only on later re-enables.
		if (started) {
			UpdateInfo();
		}
	}

	private void Start() {
		started = true;

		UpdateInfo();
	}

	private void OnClick() {
		SendMessageUpwards("OnAreaUnitClick", currentArea);
	}
	
	public void UpdateInfo() {
		// Cached once found; a null lookup is tried again on the next call.
		if (currentArea == null) {
			currentArea = ModuleBase<WorldModule>.Instance.FindAreaByID(areaID);
		}
		
		if (currentArea != null && currentArea.IsAvaiable) {
			NGUITools.SetActive(infoGroup, true, false);
			
			if (areaMarkView == null) {
				GameObject prefab = Resources.Load(AREA_MARK_PATH) as GameObject;
				
				if (prefab != null) {
					areaMarkView = NGUITools.AddChild(infoGroup, prefab).GetComponent<AreaMarkController>();
					
					Vector3 pos = areaMarkView.transform.localPosition;
					pos.x = backgroundBounds.center.x;
					pos.y = backgroundBounds.min.y;
					areaMarkView.transform.localPosition = pos;
				}
			}
			
			if (areaMarkView != null) {
				areaMarkView.UpdateMark(currentArea);
			}
			
			// Stopped before the new query so the icon stays hidden when the area has no bonus
			// now.
			if (areaBonusView != null) {
				areaBonusView.StopBonus();
			}
			
			List<BonusAreaData> bonusList = ModuleBase<BonusModule>.Instance.GetAreaBonus(currentArea.LocationID);
			if (bonusList != null && bonusList.Count > 0) {
				if (areaBonusView == null) {
					GameObject prefab = Resources.Load(AREA_BONUS_PATH) as GameObject;
					
					if (prefab != null) {
						areaBonusView = NGUITools.AddChild(infoGroup, prefab).GetComponent<AreaBonusController>();
						
						Vector3 pos = areaBonusView.transform.localPosition;
						pos.x = backgroundBounds.center.x;
						pos.y = backgroundBounds.min.y;
						areaBonusView.transform.localPosition = pos;
					}
				}
				
				if (areaBonusView != null) {
					areaBonusView.PlayBonus(bonusList);
				}
			}
		}
		else {
			NGUITools.SetActive(infoGroup, false, false);
		}
	}
	
	public void PlayCreateEffect(Action callback) {
		createCallback = callback;
		
		if (createEffect != null) {
			createEffect.Stop();
		}
		
		SequenceOperation seq = new SequenceOperation();

		if (tweenList != null && tweenList.Count > 0) {
			// Delays the first point by 1 so the sequence starts after a pause; the delay stays
			// set on that tween for later runs.
			tweenList[0].Delay = 1;
		}
		
		foreach (TweenOperation to in tweenList) {
			to.MoveToFirst();
			seq.Add(to);
		}
		
		GameObject fxPerfab = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(FX_CREATE), true, false);

		background.alpha = 0;
		// After the points, the background fades from 0 to 1 over 0.2 after a 0.5 delay, alongside
		// the creation effect and the mark's showEffect.
		AlphaOperation alpha = new AlphaOperation(background.gameObject, 0.2f);
		alpha.Delay = 0.5f;
		alpha.FromValue = 0;
		alpha.ToValue = 1;
		
		ParallelOperation para = new ParallelOperation();
		para.Add(alpha);
		
		if (fxPerfab != null) {
			para.Add(new NcEffectOperation(gameObject, fxPerfab, new Vector3(0, 0, -300), -1));
		}

		if (areaMarkView != null && areaMarkView.showEffect != null) {
			areaMarkView.showEffect.MoveToFirst();
			para.Add(areaMarkView.showEffect);
		}
		
		seq.Add(para);

		createEffect = seq;
		createEffect.Execute(CreateEffectEndHandler);
	}
	
	private void CreateEffectEndHandler(IOperation op) {
		// The callback is cleared before it runs, so a new PlayCreateEffect started from inside it
		// keeps its own callback.
		Action callback = createCallback;
		createCallback = null;
		
		if (callback != null) {
			callback();
		}
	}
	
	/// <summary>
	/// Builds a local area holding one scene with one stage, marked not created, then refreshes and
	/// plays the creation animation; ContextMenu lets it run from the Inspector.
	/// </summary>
	[ContextMenu("Preview")]
	public void Preview(Action callback = null) {
		
		AREA area = new AREA();
		area.n_ID = areaID;
		
		currentArea = new AreaItem(area, 1);
		SceneItem scene = new SceneItem(new SCENEARIO() { n_TYPE = 1 }, currentArea.LocationID);
		StageItem stage = new StageItem(new STAGE() { n_TYPE = 1 }, scene.LocationID);
		scene.UpdateLocations(new List<StageItem>() { stage });
		currentArea.UpdateLocations(new List<SceneItem>() { scene });
		currentArea.UpdateState(Int32.MaxValue, -1, -1);
		currentArea.IsCreated = false;
		
		UpdateInfo();

		PlayCreateEffect(callback);
	}
}

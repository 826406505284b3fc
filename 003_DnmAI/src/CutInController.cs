/*
 * Runs a special-skill cut-in: it pauses the AI, darkens the tagged battle-scene meshes and shows
 * a role-specific effect over the acting creature, then restores the scene and calls back. Three
 * countdown timers chain through their end handlers. The end timer restores the scene and starts
 * the effect timer, which starts the notify timer, which finishes the cut-in. Update feeds them
 * real-time deltas and skips frames while the battle is paused. SearchSceneObject must run first.
 */
using System;
using System.Collections.Generic;
using Creature;
using UnityEngine;

public class CutInController : Singleton<CutInController> {
	/// <summary>
	/// Static switch shared by all instances; when it is off, StartCutIn only invokes the callback.
	/// </summary>
	private static bool m_bCutInOn = true;
	
	private bool m_bPlay;
	
	private float m_fRealTimeDelta;
	private float m_fLastSec;
	private float m_fRunSec;
	
	//Timer
	CCountDownTimer m_EndTimer;
	CCountDownTimer m_EffTimer;
	CCountDownTimer m_NotifyTimer;
	
	//Callback function
	private EventDelegate.Callback m_CallBackFunc;
	
	private GameObject m_SpecilSkillObject;
	private string m_CutInSceneShaderName = "Diffuse Double";
	private List<SceneMaterialData> m_SceneMaterialList;
	
	private long m_CreatureID;
	public long PlayCreID
	{
		get { return m_CreatureID; }
	}
	
	public bool IsPlay {
		get { return m_bPlay; }
	}
	
	public static bool CutInON {
		get { return m_bCutInOn; }
		set { m_bCutInOn = value; }
	}
	
	// Use this for initialization
	public void Awake() {
		m_bPlay = false;
		m_fLastSec = Time.realtimeSinceStartup;
		m_fRealTimeDelta = 0f;
		m_fRunSec = 0f;
		
		// Durations: 0.3 s of darkened scene, then 0.1 s and another 0.1 s before the callback,
		// about half a second in all.
		m_EndTimer = new CCountDownTimer(0.3f);
		m_EndTimer.IsStop = true;
		m_EndTimer.OnTimeEnd = OnPlayEnd;
	
		m_EffTimer = new CCountDownTimer(0.1f);
		m_EffTimer.IsStop = true;
		m_EffTimer.OnTimeEnd = OnRunEff;
	
		m_NotifyTimer = new CCountDownTimer(0.1f);
		m_NotifyTimer.IsStop = true;
		m_NotifyTimer.OnTimeEnd = OnCallBack;
	}
	
	/// <summary>
	/// A call while a cut-in plays, or with a null creature, returns without invoking the callback.
	/// </summary>
	public void StartCutIn(CCreature GetCre, EventDelegate.Callback CallbackFun) {
		if(CutInON == false)
		{
			if(CallbackFun != null)
				CallbackFun.Invoke();
			return;
		}
		
		if(IsPlay)
			return;
		
		if(GetCre == null)
			return;
		
		if(GetCre.ID > 0)
		{
			Singleton<DnmFightModule>.Instance.PlayActorVoice(GetCre.VoiceList);
		}

		// Resets the baseline so the first Update delta is measured from now, not from the
		// previous cut-in.
		m_fLastSec = Time.realtimeSinceStartup;	//reset to current time;
		m_CallBackFunc = CallbackFun;
		m_CreatureID = GetCre.ID;
		
		DnmAI.DnmAIModule.Instance.NotifyPause(true, true);
		// With no material list the sequence never starts, so it completes at once; that also
		// reports the end to the AI module.
		bool bSucces = ShowCutInEffect();
		if(bSucces == false)
			OnCallBack();
	}
	
	void Update() {
		if (m_bPlay == false) {
			return;
		}
		
		if( BattleUIController.Instance.PauseBattle )
			return;
		
		float fNowSec = Time.realtimeSinceStartup;
		m_fRealTimeDelta = fNowSec - m_fLastSec;
		m_fLastSec = fNowSec;
		
		if(m_EndTimer.IsStop == false)
			m_EndTimer.Update(m_fRealTimeDelta);
		if(m_EffTimer.IsStop == false)
			m_EffTimer.Update(m_fRealTimeDelta);
		if(m_NotifyTimer.IsStop == false)
			m_NotifyTimer.Update(m_fRealTimeDelta);
	}
	
	void OnPlayEnd()
	{
		m_EndTimer.Reset();
		m_EndTimer.IsStop = true;
		m_EffTimer.IsStop = false;
		
		CloseCutInEffect();
	}
	
	void OnRunEff()
	{
		m_EffTimer.Reset();
		m_EffTimer.IsStop = true;
		
		m_NotifyTimer.IsStop = false;
	}
	
	/// <summary>
	/// Clears the creature id and play flag before invoking the callback, so the callback itself
	/// can start a new cut-in.
	/// </summary>
	void OnCallBack()
	{
		DnmAI.DnmAIModule.Instance.OnCutInFinish();
		
		// The play flag and notify timer are cleared even without a callback, so later
		// StartCutIn calls can run.
		m_NotifyTimer.Reset();
		m_NotifyTimer.IsStop = true;
		m_CreatureID = 0;
		m_bPlay = false;
		if(m_CallBackFunc != null)
			m_CallBackFunc.Invoke();
	}

	bool ShowCutInEffect() {
		if(m_SceneMaterialList == null || m_SceneMaterialList.Count <= 0)
			return false;
		
		//Show Sepcial skill Fx;
		PlaySpecialSkillFx(m_CreatureID);
		
		//Set coherence distortion
		foreach(SceneMaterialData sData in m_SceneMaterialList)
		{
			if(sData == null)
				continue;
			
			if(sData.sceneObject == null)
				continue;
			
			MeshRenderer meshRender = sData.sceneObject.GetComponent<MeshRenderer>();
			if(meshRender == null || meshRender.material == null || meshRender.material.shader == null)
					continue;
			// A material without a _Color property cannot be tinted, so its shader is swapped for
			// one that has it. shaderChange tells CloseCutInEffect to restore the shader by name
			// instead of the color.
			if(meshRender.material.HasProperty("_Color") == false)
			{
				meshRender.material.shader = Shader.Find(m_CutInSceneShaderName);
				meshRender.material.color = new Color(0.1f, 0.1f, 0.1f, 0.8f);
				sData.shaderChange = true;
			}
			else
			{
				meshRender.material.color = new Color(0.1f, 0.1f, 0.1f, 0.8f);
				sData.shaderChange = false;
			}
		}
		
		m_bPlay = true;
		//Set timer
		m_EndTimer.IsStop = false;
		return true;
	}

	void CloseCutInEffect() {
		if(m_SceneMaterialList == null || m_SceneMaterialList.Count <= 0)
			return;
		
		
		//Recover shader or color 
		foreach(SceneMaterialData sData in m_SceneMaterialList)
		{
			if(sData == null)
				continue;
			
			if(sData.sceneObject == null)
				continue;
			
			MeshRenderer meshRender = sData.sceneObject.GetComponent<MeshRenderer>();
			if(meshRender == null || meshRender.material == null)
					continue;
			
			// Restores either the color captured by SearchSceneObject or the original shader,
			// found again by its saved name.
			if(sData.shaderChange == false)
			{
				meshRender.material.color = sData.materialColor;
			}
			else
			{
				meshRender.material.shader = Shader.Find(sData.shaderName);
			}
		}
		
		// The skill effect is destroyed only while the creature is still in the AI map.
		DnmAI.DnmAIStateMachine state;
		if(!DnmAI.DnmAIModule.Instance.m_dicAIMap.TryGetValue(m_CreatureID, out state))
			return;
		
		if(m_SpecilSkillObject != null)
			NGUITools.Destroy(m_SpecilSkillObject);
	}
	
	//Search object that need to compute cut in effect.
	//Call it only one time in start battle.
	public void SearchSceneObject() {
		// Runs once: after the first call the list exists even if it is empty, so later calls
		// return early. A scene with no tagged objects never gets cut-in darkening.
		if(m_SceneMaterialList != null)
			return;
		
		if(m_SceneMaterialList == null)
			m_SceneMaterialList = new List<SceneMaterialData>();
		
		//Find all of the scene tile object.
		//All of the scene tile is set to tag BattleScene
		GameObject[] sceneObj = GameObject.FindGameObjectsWithTag("BattleScene");
		if(sceneObj == null)
			return;
		if(sceneObj.Length <= 0)
			return;

		foreach(GameObject gameObject in sceneObj)
		{
			if(gameObject == null)
				continue;
			
			MeshRenderer meshRender = gameObject.GetComponent<MeshRenderer>();
			if(meshRender == null || meshRender.material == null || meshRender.material.shader == null)
				continue;
			
			SceneMaterialData obj = new SceneMaterialData();
			obj.sceneObject = gameObject;
			obj.shaderName = meshRender.material.shader.name;
			if(meshRender.material.HasProperty("_Color"))
			{
				obj.materialColor = meshRender.material.color;
			}
			
			m_SceneMaterialList.Add(obj);
		}
	}

	void PlaySpecialSkillFx(long creatureID) {
		DnmAI.DnmAIStateMachine state;
		if(!DnmAI.DnmAIModule.Instance.m_dicAIMap.TryGetValue(creatureID, out state))
			return;
		if(state == null)
			return;
		if(state.MyCreature == null)
			return;
		
		//Get actor role.
		string fxName = string.Empty;
		// Picks the effect by the creature's role; any other role leaves the name empty and no
		// effect is shown.
		switch(state.MyCreature.RoleType)
		{
			case(int)DivinaMProtocol.RoleType.TANK:
				fxName = ModuleBase<BattleModule>.Instance.SpecialSkill_KnightFxName;
				break;
			case(int)DivinaMProtocol.RoleType.MELEE:
				fxName = ModuleBase<BattleModule>.Instance.SpecialSkill_FighterFxName;
				break;
			case(int)DivinaMProtocol.RoleType.MAGIC:
				fxName = ModuleBase<BattleModule>.Instance.SpecialSkill_MasterFxName;
				break;
			case(int)DivinaMProtocol.RoleType.HEAL:
				fxName = ModuleBase<BattleModule>.Instance.SpecialSkill_PriestFxName;
				break;
		}
		
		if(string.IsNullOrEmpty(fxName))
			return;
		
		GameObject fxBase = ObjectPoolManager.Instance.GetPrefab<GameObject>(fxName);
		if(fxBase == null)
			return;
		
		//Calc actor position to niceAI position.
		Camera mainCamera = NGUITools.FindCameraForLayer(base.gameObject.layer);
		Camera rootCamera = NGUITools.FindCameraForLayer(0);
		if(mainCamera == null || rootCamera == null)
			return;
		
		// Maps the creature's 3D position to the screen with the layer-0 camera, then into UI
		// world space with the camera that renders this object's layer.
		Vector3 pos = mainCamera.ScreenToWorldPoint(rootCamera.WorldToScreenPoint(state.transform.position));
		pos = fxBase.transform.InverseTransformPoint(pos);
		pos.z = 0f;
		
		//Add GameObject to the root node
		m_SpecilSkillObject = NGUITools.AddChild(BattleUIController.Instance.gameObject, fxBase);
		if(m_SpecilSkillObject != null)
		{
			m_SpecilSkillObject.transform.position = pos;
			Vector3 posSpecialSkillObj = m_SpecilSkillObject.transform.localPosition;
			posSpecialSkillObj.y += 50;
			m_SpecilSkillObject.transform.localPosition = posSpecialSkillObj;
		}
	}
	
}

/// <summary>
/// Per-mesh record of what a cut-in changes: the original shader name and color, and whether the
/// shader was replaced.
/// </summary>
public class SceneMaterialData {
	public GameObject sceneObject;
	public string shaderName;
	public Color materialColor;
	public bool shaderChange;
}

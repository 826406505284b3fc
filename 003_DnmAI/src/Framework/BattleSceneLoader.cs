using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Render settings saved beside a battle scene; the scene's own effects are named in it.
/// </summary>
public class RenderSettingsData : ScriptableObject
{
	public List<string> m_ListSceneFx;
}

/// <summary>
/// Loads the battle's 3D scene (SceneName) under this object, with its render settings, whose
/// scene effects it keeps in ListSceneFx. Picks the phone or pad camera by the screen's shape and
/// turns the scene's colliders on and off.
/// </summary>
public class BattleSceneLoader : Singleton<BattleSceneLoader>
{
	/// <summary>A scene ID set by a cheat code that replaces the stage's scene; 0 for none.</summary>
	public static int m_sCheatCodeSceneID;

	/// <summary>Model name of the scene to load.</summary>
	public static string SceneName;

	/// <summary>Effect names of the loaded scene, or null.</summary>
	public static List<string> ListSceneFx;

	/// <summary>Screens narrower than 960 by 640 use the pad camera.</summary>
	private const float STANDARD_ASPECT = 960f / 640f;

	private GameObject sceneObject;

	/// <summary>Replaces the loaded scene by SceneName's; onLoaded runs once it is in place.</summary>
	public void StartLoadScene(Action onLoaded)
	{
		StartCoroutine(LoadScene(onLoaded));
	}

	/// <summary>
	/// Adds the next wave (team m_nCurMobJoin + 1) to the scene on the next frame: its waiting mobs
	/// get their models and join machines, and are told to start (notify 1) and to join now
	/// (notify 2); then onAdded runs.
	/// </summary>
	public void StartAddChild(Action onAdded)
	{
		StartCoroutine(AddChild(onAdded));
	}

	/// <summary>Turns the loaded scene's colliders (the ground that takes clicks) on or off.</summary>
	public void SetSceneCollision(bool isEnabled)
	{
		if (sceneObject == null)
			return;
		foreach (Collider collider in sceneObject.GetComponentsInChildren<Collider>(true))
			collider.enabled = isEnabled;
	}

	/// <summary>Shows the phone camera on wide screens, the pad camera on narrower ones.</summary>
	public void AdjustCameraViewAndModel()
	{
		DnmAI.DnmAIModule module = Singleton<DnmAI.DnmAIModule>.Instance;
		bool isPad = (float)Screen.width / Screen.height < STANDARD_ASPECT;
		if (module.m_3DCamera != null)
			NGUITools.SetActive(module.m_3DCamera.gameObject, !isPad);
		if (module.m_PadCamera != null)
			NGUITools.SetActive(module.m_PadCamera.gameObject, isPad);
	}

	private IEnumerator LoadScene(Action onLoaded)
	{
		if (sceneObject != null)
		{
			Destroy(sceneObject);
			sceneObject = null;
		}
		ListSceneFx = null;
		if (!string.IsNullOrEmpty(SceneName))
		{
			IAssetToken sceneToken = Singleton<AssetManager>.Instance.LoadAsset(AssetHelper.GetScenePath(SceneName));
			IAssetToken settingToken = Singleton<AssetManager>.Instance.LoadAsset(AssetHelper.GetSceneSettingPath(SceneName));
			while (!IsFinished(sceneToken) || !IsFinished(settingToken))
				yield return null;

			GameObject prefab = GetContent<GameObject>(sceneToken);
			if (prefab != null)
				sceneObject = NGUITools.AddChild(gameObject, prefab);
			RenderSettingsData setting = GetContent<RenderSettingsData>(settingToken);
			if (setting != null && setting.m_ListSceneFx != null)
				ListSceneFx = new List<string>(setting.m_ListSceneFx);
		}
		if (onLoaded != null)
			onLoaded();
	}

	private IEnumerator AddChild(Action onAdded)
	{
		yield return null;
		DnmAI.DnmAIModule module = Singleton<DnmAI.DnmAIModule>.Instance;
		int team = module.m_nCurMobJoin + 1;
		foreach (CJoinCreature join in module.m_dicJoinMob.Values)
			if (!join.m_bCreate && join.m_Creature.Team == team)
				join.m_bCreate = module.CreateActor((int)join.m_nID, join.m_Creature, false, true);
		module.NotifyMachine(1, team, 0, 0f);
		module.NotifyMachine(2, team, 0, 0f);
		if (onAdded != null)
			onAdded();
	}

	private static bool IsFinished(IAssetToken token)
	{
		return token == null || token.IsDone || !string.IsNullOrEmpty(token.Error);
	}

	private static T GetContent<T>(IAssetToken token) where T : UnityEngine.Object
	{
		if (token == null || !token.IsDone)
			return null;
		T content = token.Content as T;
		AssetBundle bundle = token.Content as AssetBundle;
		if (content == null && bundle != null)
			content = bundle.mainAsset as T;
		return content;
	}
}

/*
 * Plays a short boss cut-in. When the static switch is on, it waits one second, adds the boss
 * model under the panel's character node, plays a ready animation and closes two seconds later;
 * otherwise it ends at once. Either way, the group is hidden and the AI module is told the cut-in
 * ended.
 */
using UnityEngine;

public class BossCutInController : Singleton<BossCutInController> {
	private GameObject m_PanelBossCutIn;
	private GameObject m_Group;
	private GameObject m_PrefabUIModel;
	private GameObject m_CharObj;
	private GameObject m_3D;
	private Actor3DBehaviour m_Behaviour3D;
	private Transform m_UIModleTrans;
	private Animation m_Animation;
	private string m_ModelName;
	private string m_ActName;

	private bool m_bPlay;
	private static bool m_bCutInOn = false;
	
	/// <summary>
	/// Resolves the panel by name and loads the model prefab once, so Play only has to instantiate
	/// it.
	/// </summary>
	public void Awake() {
		m_PanelBossCutIn = GameObject.Find("Panel - BossCutIn");
		m_Group = m_PanelBossCutIn.FindInChild("Group");
		m_CharObj = m_Group.FindInChild("Character");
		
		m_ModelName = "MM014";
		m_ActName = "RDY";
		m_PrefabUIModel = ResourcesManager.LoadModelPrefab(m_ModelName);
		m_bPlay = false;
	}
	
	public void StartCutIn() {
		if(m_bCutInOn) Invoke("Play", 1);
		else OnPlayEnd();
	}
	
	private void Play() {
		if(m_Group) {
			NGUITools.SetActive(m_Group, true);
		}
		
		if(m_CharObj != null) {
        	m_3D = NGUITools.AddChild(m_CharObj, m_PrefabUIModel);
			m_UIModleTrans = m_3D.transform;
			// Turns the model 180 degrees about y and puts it on the character node's layer, so
			// the same camera renders it.
			m_UIModleTrans.localEulerAngles = new Vector3(0f, 180f, 0f);
			NGUITools.SetLayer(m_3D, m_CharObj.layer);
			
			m_Behaviour3D = m_3D.AddComponent<Actor3DBehaviour>();
			if (m_Behaviour3D != null) {
				m_Behaviour3D.InitAvatar(1, m_ModelName, 2, 0); // 0 = NONE
				m_Animation = m_Behaviour3D.animation;
				m_Animation.Play(m_ActName);
				m_bPlay = true;

				Invoke("OnPlayEnd", 2);
			}
		}
	}
	
	private void OnPlayEnd() {
		NGUITools.SetActive(m_Group, false);
		DnmAI.DnmAIModule.Instance.OnPlayCutInEnd();
	}
}

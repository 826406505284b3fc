/*
 * Handles one droppable gift box. Init loads a shared box prefab once and OnClear drops it; each
 * Create instantiates a box under the AI module's object at a fixed start position and picks a
 * random landing point within the fight module's bounds. DoDrop moves the box along a Bezier curve
 * that ends at that landing point. Clicking the box plays the BAN animation and applies the skill
 * IDs collected by AddGift as buffs to the first eligible creature; CheckMoveOn then hides the box
 * once that animation stops. Create must succeed before ShowEffect, DoDrop or CheckMoveOn are
 * used, because they rely on the fields it sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DnmAI;

public class DropBox
{
    private enum Action
    {
        RDY,
        BAN
    }

    static GameObject m_PrefabBox;
	static GameObject m_PrefabFxOpenGift;
    public GameObject m_BoxObj;       	//物件本體
	Transform m_BoxTrans;				//transform
	Bezier m_BzBox;						//Trace
	Vector3 m_DropPos;					//落下位置

    Animation m_Animation;
    /// <summary>
    /// Stores an Action value as an int; it starts at RDY (0) and becomes BAN when a click passes
    /// the guards in OnClickBox.
    /// </summary>
    int m_nAct;
    /// <summary>
    /// Set only after the gifts have been granted; if no eligible creature is found, a later click
    /// can try again.
    /// </summary>
    bool m_bOpen;

    /// <summary>
    /// Distinct skill IDs to grant on opening; AddGift ignores duplicates.
    /// </summary>
    List<int> m_ListGift;
	

	public DropBox()
	{
        m_nAct = 0;
        m_bOpen = false;
        m_ListGift = new List<int>();
    }

    /// <summary>
    /// Loads the box prefab only once; Create returns false while the prefab is null, so Init has
    /// to run first.
    /// </summary>
    public static void Init()
    {
        if (m_PrefabBox == null)
        {
            m_PrefabBox = ObjectPoolManager.Instance.GetPrefab<GameObject>("MM040");
        } 
    }

    public static void OnClear()
    {
        if (m_PrefabBox != null)
        {
            m_PrefabBox = null;
        }

        if (m_PrefabFxOpenGift != null)
        {
            m_PrefabFxOpenGift = null;
        }
    }
	
	public bool Create()
	{
		if (m_PrefabBox == null)
			return false;

        GameObject box = NGUITools.AddChild(DnmAIModule.Instance.gameObject, m_PrefabBox);
		if (box == null)
			return false;
        
        UIEventListener.Get(box).onClick += OnClickBox;
        // Integer Random.Range excludes its upper bound, so the yaw falls in 150..220.
        int i_y = UnityEngine.Random.Range(150, 221);
        box.tag = "DropBox";

        m_BoxObj = box;
        m_BoxTrans = box.transform;
        m_Animation = m_BoxObj.animation;
		
		m_BoxTrans.localPosition = new Vector3(100, 7, 20);
		m_BoxTrans.localEulerAngles = new Vector3(270f, i_y, 0f);
		
        // The float bounds are truncated and the upper bound is excluded: a minimum of 3.7 and a
        // maximum of 10.2 give X in 3..9.
        int X = UnityEngine.Random.Range((int)DnmFightModule.Instance.m_fPosRandMinX, (int)DnmFightModule.Instance.m_fPosRandMaxX);
        int Z = UnityEngine.Random.Range((int)DnmFightModule.Instance.m_fPosRandMinZ, (int)DnmFightModule.Instance.m_fPosRandMaxZ);
		
		m_DropPos = new Vector3(X, 0, Z);
		
        // The curve starts at its own fixed point rather than the box's start position and ends at
        // m_DropPos, so time 1 is the landing point.
        m_BzBox = new Bezier(
                new Vector3(0f, 7, 20f),
                new Vector3(0f, 15, 25f), 			// 初始控制點
                new Vector3(0f, 5, 20),           // 第二個控制點
                m_DropPos);            											// In the end we should have reached our target

		return true;
	}
	
	public void AddGift(int nFullID)
	{
        if (m_ListGift.Contains(nFullID))
            return;
		
		m_ListGift.Add(nFullID);
	}
	
    /// <summary>
    /// Moves the box to its landing point just long enough to place the effect relative to it, then
    /// puts the box back at its start position; nothing happens if the effect prefab is missing.
    /// </summary>
    public void ShowEffect()
    {
        var resourcePool = ObjectPoolManager.Instance;
        GameObject prefabOpenEffect = resourcePool.GetPrefab<GameObject>("FX_Bstow");
        if (prefabOpenEffect != null) 
        {
            this.m_BoxTrans.localPosition = m_BzBox.GetPointAtTime(1);

            GameObject fxObj = NGUITools.AddChild(NcEffectBehaviour.GetRootInstanceEffect(), prefabOpenEffect);
            GameObject nodeObj = null;
            // The FxFollowNode is read from the prefab. If it names a node, the effect is parented
            // to that child of the box; otherwise the effect is placed in world space at the box's
            // position plus the offset.
            FxFollowNode fxFollowNode = prefabOpenEffect.GetComponent<FxFollowNode>();
            Vector3 nodeOffset = Vector3.zero;
            if (fxFollowNode == null || string.IsNullOrEmpty(fxFollowNode.nodeName))
            {
                nodeObj = null;
            } 
            else 
            {
                if (nodeObj == null || nodeObj.name != fxFollowNode.nodeName)
                {
                    nodeObj = this.m_BoxObj.FindInChild(fxFollowNode.nodeName);
                }
                nodeOffset = fxFollowNode.offsetPosition;
            }
            if (nodeObj == null) 
            {
                fxObj.transform.position = this.m_BoxObj.transform.position + nodeOffset;
            } 
            else 
            {
                fxObj.transform.parent = nodeObj.transform;
                fxObj.transform.localPosition = Vector3.zero;
                // The offset is applied in world space after the effect is attached at the node's
                // origin.
                fxObj.transform.position += nodeOffset;
            }

            this.m_BoxTrans.localPosition = new Vector3(100, 7, 20);
        }
    }

    /// <summary>
    /// fT is the curve parameter; ShowEffect and the event's drop step use 1 to reach the landing
    /// point.
    /// </summary>
    public void DoDrop(float fT)
    {
		Vector3 currentPos = m_BzBox.GetPointAtTime(fT);
		m_BoxTrans.localPosition = currentPos;
    }
	
    public void OnClickBox(GameObject BoxObj)
    {
        Debug.Log("OnClickBox");
        if (BoxObj == null)
            return;

        if (m_bOpen)
            return;

        if (m_BoxObj == null)
            return;

        if (m_Animation == null)
            return;

        Debug.Log((string.Format("OnClickBox = {0}", m_BoxObj.name)));

        m_Animation.Play("BAN");
        m_nAct = (int) Action.BAN;


        if (m_PrefabFxOpenGift == null)
        {
            m_PrefabFxOpenGift = ObjectPoolManager.Instance.GetPrefab<GameObject>("FX_OPEN_GIFT");
        }
        if (m_PrefabFxOpenGift != null)
        {
            FxPlayer.ShowFX(m_PrefabFxOpenGift, m_BoxObj, 1, false);
        }

		//取得本人
        Creature.CCreature MyCreature = null;
        // Takes the first state machine, in dictionary enumeration order, whose creature has
        // joined the game, is alive, has a positive ID and has a behaviour. Only that creature
        // receives the gifts.
        foreach(KeyValuePair<long, DnmAIStateMachine> State in DnmAIModule.Instance.m_dicAIMap)
        {
            DnmAIStateMachine AIState = State.Value;
            if(AIState == null)
                continue;
            
            if(AIState.MyCreature == null)
                continue;
            
            if (!AIState.MyCreature.JoinGame)
                continue;
            
            if (AIState.MyCreature.IsDead())
                continue;
                
            if (AIState.MyCreatureID <= 0)
                continue;
                
            if (AIState.m_Behaviour == null)
                continue;
                
            MyCreature = AIState.MyCreature;
            break;
        }

        if (MyCreature == null)
            return;

        // Each gift ID is loaded as skill data and applied as a buff to the chosen creature.
        for (int i = 0 ; i < m_ListGift.Count ; i++)
        {
            Debug.Log(string.Format("OpenBox[{0}]--------{1}", i, m_ListGift[i]));
            SKILL_DATA sb = DnmAIModule.LoadSkillData(m_ListGift[i]);

            DnmAIModule.Instance.AddBuff(MyCreature, sb, ActorCommandType.Buff);
        }
        
		m_bOpen = true;
    }

    /// <summary>
    /// Acts only after BAN has started: it hides the box once the animation is no longer playing.
    /// Boxes that are missing or already inactive are skipped.
    /// </summary>
    public void CheckMoveOn()
    {
        if (m_BoxObj == null)
            return;

        if (!NGUITools.GetActive(m_BoxObj))
            return;

        if ((Action)m_nAct == Action.BAN)
        {
            bool bPlaying = m_Animation.IsPlaying("BAN");
            if (!bPlaying)
            {
                NGUITools.SetActive(m_BoxObj, false);
            }
            return;
        }
    }
}

/*
 * Keeps one 3D portrait object per party slot under Container, stored in a dictionary keyed by
 * slot index that is created on first use. AddActor builds and places a portrait and replaces
 * whatever held that slot. RemoveActor frees one slot, and Clean destroys every portrait and drops
 * the dictionary, which the next AddActor recreates.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyPortraitController : Singleton<PartyPortraitController>
{
    public GameObject Container;
	/// <summary>
	/// Indexed in reverse by slot: slot 0 reads DefaultPosX[3] and slot 3 reads DefaultPosX[0], so
	/// slots must lie in 0..3.
	/// </summary>
	public float[] DefaultPosX;

    #region 可存取的方法

    public void Clean()
    {
        if (portraitObjects == null)
            return;

        foreach (var pair in portraitObjects)
        {
            NGUITools.Destroy(pair.Value);
        }
        portraitObjects = null;
    }
	
	public void AddActor(int index, long actorID)
	{
        // Non-positive IDs add nothing and leave the slot as it was.
        if (actorID <= 0)
            return;

	    if (portraitObjects == null)
	        portraitObjects = new Dictionary<int, GameObject>();
        
        // Prefab chosen by ID parity: actor 8 gets PH0000, actor 7 gets PH0001.
        var prefab = actorID % 2 == 0 ? 
                            Resources.Load("Actor/PH0000") as GameObject
                          : Resources.Load("Actor/PH0001") as GameObject;

		var portrait = NGUITools.AddChild (Container, prefab);
        // DontRequireReceiver lets the broadcast pass without error if no component handles
        // SetModelName.
        portrait.BroadcastMessage("SetModelName", prefab.name, SendMessageOptions.DontRequireReceiver);

        portrait.AddComponent<Actor3DAnimationController>();
        portrait.SetLayer(portrait.transform.parent.gameObject.layer);
        var defPos = new Vector3();
        defPos.x = DefaultPosX[3 - index];
        portrait.transform.localPosition = defPos;

        // 先把該位置上原本的角色移除
        RemoveActor(index);
        // RemoveActor runs first, so Add never meets a duplicate key; the new portrait is not in
        // the dictionary yet, so only the old one is destroyed.
        portraitObjects.Add(index, portrait);
	}

	public void RemoveActor(int index)
	{
        if (portraitObjects == null)
            return;

	    if (!portraitObjects.ContainsKey(index))
	        return;

	    var portraitObj = portraitObjects[index];
        NGUITools.Destroy(portraitObj);
	    portraitObjects.Remove(index);
	}
    #endregion

    #region private
    private Dictionary<int, GameObject> portraitObjects;
    #endregion
}

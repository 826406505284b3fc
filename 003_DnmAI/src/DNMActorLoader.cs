/*
 * Assigns the ActorLoadingMark resource as the loading prefab when none is set.
 */
using UnityEngine;
public class DNMActorLoader : Actor3DLoader
{
	void Awake()
    {
        if (loadingPrefab == null)
        {
            loadingPrefab = Resources.Load<GameObject>("ActorLoadingMark");
        }
    }
}

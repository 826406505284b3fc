/*
 * Wraps a DNMActorLoader in a group object that is hidden at start, shown while a card's actor
 * loads, and hidden again on unload.
 */
using DivinaMProtocol.Common;
using UnityEngine;

public class GachaActorRender : Singleton<GachaActorRender>
{
	public DNMActorLoader loader;
    public GameObject group;

    private void Start()
    {
        group.SetActive(false);
	}

	public void Load(BaseCard card, bool isAll, System.Action<Actor3DLoader> callback)
    {
        group.SetActive(true);
		loader.Load(card, isAll, callback);
	}

	public void UnloadAndStop()
	{
		loader.Unload();
		group.SetActive(false);
	}
}

    /*
     * Handles drops on a draggable UI object. If the dropped object is active and has a
     * UIDragObject, PlayCtrller's drag-move target is passed to MoveToDragPos. OnAlphaEnd destroys
     * the object of a finished tweener.
     */
    using UnityEngine;

public class ActorMoveController : UIDragObject
{
	protected GameObject ActorSprite;

	public void OnDrop(GameObject DropObj)
	{
		if (!NGUITools.GetActive(DropObj))
		{
			return;
		}
	 
	    UIDragObject DragState = DropObj.GetComponent<UIDragObject>();
	    if (DragState == null)
	    {
	        return; 
	    }

        GameObject DropTarget = Singleton<PlayCtrller>.Instance.m_DragMoveTarget;
        MoveToDragPos(DropTarget);  

	}
	public static void MoveToDragPos(GameObject DragSprite)
	{
		if (!NGUITools.GetActive(DragSprite))
		{
			return;
		}
	}

	static public void OnAlphaEnd(UITweener GetTw)
	{ 
        NGUITools.Destroy(GetTw.gameObject);
    }
	
}

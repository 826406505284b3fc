/*
 * Relays the integer argument of each Hit animation event to OnHitEvent when it is assigned.
 */
using UnityEngine;

public class AnimationEventListener : MonoBehaviour {

	public System.Action<int> OnHitEvent = null;
	
	void Hit(int hitType)
	{
		if(OnHitEvent != null)
		{
			OnHitEvent(hitType);
		}
	}
}

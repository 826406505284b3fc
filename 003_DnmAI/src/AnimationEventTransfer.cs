/*
 * Passes each Hit animation event's AnimationEvent object to OnHitCallback when it is assigned;
 * HitMethodName names that receiver.
 */
using UnityEngine;

public class AnimationEventTransfer : MonoBehaviour {

	public System.Action<AnimationEvent> OnHitCallback
	{
		get; set;
	}

	public const string HitMethodName = "Hit";
	void Hit(AnimationEvent objectParameter)
	{
		if(OnHitCallback != null)
		{
			OnHitCallback(objectParameter);
		}
	}
}

/*
 * Turns a projectile to face the point its three per-axis tweens will reach a moment ahead. Each
 * frame it reads each tween's progress, evaluates its curve at progress plus 0.01, blends from and
 * to, then looks at that point. With a target set, the X and Z end points follow the target's
 * current position while Y keeps its own arc.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {

	private Transform cachedTransform;
	
	public TweenX tweenX;
	public TweenY tweenY;
	public TweenZ tweenZ;
	
	private Transform targetTransform;
	
	public Transform CachedTransform {
		get {
			if (cachedTransform == null) {
				cachedTransform = transform;    
			}
			return cachedTransform;
		}
	}
	
	
	void Start () {
		tweenX = GetComponent<TweenX>();
		tweenY = GetComponent<TweenY>();
		tweenZ = GetComponent<TweenZ>();
	}
	
	// Update is called once per frame
	void Update () {
		if ( targetTransform != null && tweenX != null && tweenZ != null) {
			tweenX.to = targetTransform.position.x;
			tweenZ.to = targetTransform.position.z;
		}
		
		if (tweenX != null && tweenY != null && tweenZ != null ) {
			float t;
			
			float targetT;
			
			t = tweenX.tweenFactor;
			// The clamp holds the look-ahead at the curve's end once a tween finishes.
			targetT = tweenX.animationCurve.Evaluate( Mathf.Clamp01( t + 0.01f ));
			float x = tweenX.from * (1f - targetT) + tweenX.to * targetT;
			
			t = tweenY.tweenFactor;
			targetT = tweenY.animationCurve.Evaluate( Mathf.Clamp01( t + 0.01f ));
			float y = tweenY.from * (1f - targetT) + tweenY.to * targetT;
			
			t = tweenZ.tweenFactor;
			targetT = tweenZ.animationCurve.Evaluate( Mathf.Clamp01( t + 0.01f ));
			float z = tweenZ.from * (1f - targetT) + tweenZ.to * targetT; 
			
			Vector3 nextPosition = new Vector3(x,y,z);
			CachedTransform.LookAt(nextPosition);
		}
		
		
	}
	
	void SetTargetTransform(Transform targetTransform) {
		this.targetTransform = targetTransform;
	}
}

/*
 * Counts swipes within one touch and reports each one through onSwipe. A press fixes a start point
 * and a camera-facing plane through the hit point. Each drag projects the touch onto that plane
 * and fires once when the distance from the start reaches minimumSwipeDistance. When the finger
 * starts coming back, the start moves to the last point, so a reverse stroke counts as the next
 * swipe; release or enable resets the count.
 */
using UnityEngine;

public class SwipeCounter : MonoBehaviour
{
	public delegate void OnSwipeCallback(int count, float angle,
	                                     Vector3 pos, Vector3 start, Vector3 end);
	
	private Transform cachedTransform;
	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			
			return cachedTransform;
		}
	}
	
	public GameObject trailObject;
	private Transform trailTransform;
	
	public float minimumSwipeDistance;
	
	private float minimumSwipeDistanceSqr;
	private float prevSwipeDistanceSqr;
	private int swipeCount = 0;
	private float swipeAngle;
	private Vector3 startPos;
	private Vector3 prevPos;
	private bool triggered = false;
	
	public OnSwipeCallback onSwipe;
	
	private Plane plane;
	
	private void Start()
	{
		if (trailObject != null)
		{
			trailTransform = trailObject.transform;
		}
		
		// The distance is squared once here, so changing minimumSwipeDistance after Start has no
		// effect.
		minimumSwipeDistanceSqr = minimumSwipeDistance * minimumSwipeDistance;
	}
	
	private void OnEnable()
	{
		Reset();
	}
	
	void Reset()
	{
		swipeCount = 0;
		prevSwipeDistanceSqr = 0;
		triggered = false;
		if (trailObject != null)
		{
			NGUITools.SetActive(trailObject, false);
		}
	}

	void OnPress(bool isDown)
	{
		if(!enabled)
		{
			return;
		}

		if (isDown)
		{
			startPos = CachedTransform.InverseTransformPoint(UICamera.lastHit.point);
			// Start and drag points are scaled the same way and given z = -1, so the two positions
			// are compared in one space.
			startPos = new Vector3(startPos.x * CachedTransform.localScale.x, startPos.y * CachedTransform.localScale.y, -1f);
			
			if (trailObject != null)
			{
				trailTransform.localPosition = startPos;
				NGUITools.SetActive(trailObject, true);
			}
			
			Transform cameraTransform = UICamera.currentCamera.transform;
			plane = new Plane(cameraTransform.rotation * Vector3.back, UICamera.lastHit.point);
		}
		else Reset();
	}
	
	void OnDrag(Vector2 delta)
	{
		if(!enabled)
		{
			return;
		}

		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
		float dist = 0.0f;
		
		if (plane.Raycast(ray, out dist))
		{
			Vector3 currentPos = CachedTransform.InverseTransformPoint(ray.GetPoint(dist));
			currentPos = new Vector3(currentPos.x * CachedTransform.localScale.x, currentPos.y * CachedTransform.localScale.y, -1f);
			
			if (trailObject != null)
			{
				trailTransform.localPosition = currentPos;
			}
			
			Vector3 direction = currentPos - startPos;
			float dragDistanceSqr = direction.sqrMagnitude;
			
			if (dragDistanceSqr >= prevSwipeDistanceSqr)
			{
				prevSwipeDistanceSqr = dragDistanceSqr;
				if (!triggered && dragDistanceSqr >= minimumSwipeDistanceSqr)
				{
					swipeCount++;
					Vector3 swipeDir = currentPos - startPos;
					// The angle is signed by y: a move of (-30, -40) from the start is 126.87°
					// from +x and becomes -126.87, so results span -180 to 180.
					swipeAngle = Vector3.Angle(swipeDir, Vector3.right);
					if (swipeDir.y < 0.0f)
					{
						swipeAngle = -swipeAngle;
					}
					Vector3 swipeCenter = (currentPos + startPos) * 0.5f;
					if (onSwipe != null)
					{
						onSwipe(swipeCount, swipeAngle, swipeCenter, startPos, currentPos);
					}
					triggered = true;
				}
			}
			else
			{
				// The distance fell, so the stroke has turned: the previous point becomes the new
				// start, and another swipe can trigger.
				triggered = false;
				startPos = prevPos;
				prevSwipeDistanceSqr = 0f;
			}
			prevPos = currentPos;
		}
	}
}

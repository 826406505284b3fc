/*
 * Runs a looping horizontal carousel of stage buttons. OnPress(true) must come first: it stops
 * running springs and records the start point and the drag plane. OnDrag then shifts every button
 * by the pointer movement projected onto that plane. LateUpdate reparents each button to the left
 * or right clipper by the sign of its x. On release, OnPress re-spaces the buttons, wraps those
 * past maxDist to the other end, enables only the centred button's collider and springs the row so
 * that button lands at x = 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainUIStageSelectController : MonoBehaviour
{
	Transform cachedTransform;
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
	public List<Transform> buttonTransforms;
	public Transform leftClipper;
	public Transform rightClipper;
	public UIPanel leftPanel;
	public UIPanel rightPanel;
	public float springStrength = 8.0f;

	float buttonGap = 210.0f;
	float maxDist;
	
	Plane plane;
	Vector3 startPos;
	float startTime;

	void Start()
	{
		// Half the width of the whole ring: with 5 buttons, 5 × 0.5 × 210 = 525, so positions wrap
		// outside ±525.
		maxDist = buttonTransforms.Count * 0.5f * buttonGap;
	}

	void LateUpdate()
	{
		for (int i = 0; i < buttonTransforms.Count; i++)
		{
			if (buttonTransforms[i].localPosition.x < 0.0f)
			{
				// Reparenting happens only when a button crosses sides, so ParentHasChanged is
				// sent once per crossing.
				if (buttonTransforms[i].parent != leftClipper)
				{
					buttonTransforms[i].parent = leftClipper;
					buttonTransforms[i].SendMessage("ParentHasChanged");
				}
			}
			else
			{
				if (buttonTransforms[i].parent != rightClipper)
				{
					buttonTransforms[i].parent = rightClipper;
					buttonTransforms[i].SendMessage("ParentHasChanged");
				}
			}
		}
	}
	
	void OnPress(bool pressed)
	{
		if (!enabled)
			return;

		if (pressed)
		{
			// Disables springs from the previous release so they do not pull against the drag.
			for (int i = 0; i < buttonTransforms.Count; i++)
			{
				SpringPosition sp = buttonTransforms[i].GetComponent<SpringPosition>();

				if (sp != null)
				{
					sp.enabled = false;
				}
			}

			startTime = Time.time;

			// The hit point is stored in local space and scaled by localScale, the same way OnDrag
			// scales its points, so their difference is comparable; the plane faces the camera
			// through the hit point.
			startPos = CachedTransform.InverseTransformPoint(UICamera.lastHit.point);
			startPos = new Vector3(startPos.x * CachedTransform.localScale.x, startPos.y * CachedTransform.localScale.y, startPos.z);
			Transform cameraTransform = UICamera.currentCamera.transform;
			plane = new Plane(cameraTransform.rotation * Vector3.back, UICamera.lastHit.point);
		}
		else
		{
			float currTime = Time.time;
			float pastTime = currTime - startTime;

			// A release within 0.01 s of the press returns early with no snapping.
			if (pastTime < 0.01)
				return;

			float minDist = float.PositiveInfinity;
			float targetPos = 0.0f;
			Transform targetTransform = null;

			for (int i = 0; i < buttonTransforms.Count; i++)
			{
				float absPos = Mathf.Abs(buttonTransforms[i].localPosition.x);

				// The button with the smallest absolute x wins; on a tie the earlier one in the
				// list is kept.
				if (Mathf.Abs(buttonTransforms[i].localPosition.x) < minDist)
				{
					minDist = absPos;
					targetPos = buttonTransforms[i].localPosition.x;
					targetTransform = buttonTransforms[i];
				}
			}

			// Sorting by x and then rebuilding each position from its left neighbour restores
			// exact 210 spacing, anchored at the leftmost button.
			buttonTransforms.Sort(SortByXPos);

			for (int i = 1; i < buttonTransforms.Count; i++)
			{
				buttonTransforms[i].localPosition = buttonTransforms[i - 1].localPosition + new Vector3(buttonGap, 0.0f, 0.0f);
			}

			for (int i = 0; i < buttonTransforms.Count; i++)
			{
				// Example: with 5 buttons and maxDist 525, a button at −630 moves by 1050 to 420.
				if (buttonTransforms[i].localPosition.x < -maxDist)
				{
					buttonTransforms[i].localPosition = new Vector3(buttonTransforms[i].localPosition.x + buttonGap * buttonTransforms.Count, 0.0f, 0.0f);
				}
				else if (buttonTransforms[i].localPosition.x > maxDist)
				{
					buttonTransforms[i].localPosition = new Vector3(buttonTransforms[i].localPosition.x - buttonGap * buttonTransforms.Count, 0.0f, 0.0f);
				}

				// Only the button nearest the centre keeps a working collider, so it is the only
				// one that can be clicked.
				if (buttonTransforms[i] == targetTransform)
				{
					buttonTransforms[i].collider.enabled = true;
				}
				else
				{
					buttonTransforms[i].collider.enabled = false;
				}

				// Every target is shifted by targetPos, so the whole row moves together and the
				// chosen button settles at the centre.
				SpringPosition.Begin(buttonTransforms[i].gameObject, buttonTransforms[i].localPosition - new Vector3(targetPos, 0.0f, 0.0f), springStrength);
			}
		}
	}
	
	void OnDrag(Vector2 delta)
	{
		if (!enabled)
			return;
			
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
		float dist = 0.0f;
		
		// Touches whose ray does not hit the plane move nothing.
		if (plane.Raycast(ray, out dist))
		{
			Vector3 vec3 = CachedTransform.InverseTransformPoint(ray.GetPoint(dist));
			vec3 = new Vector3(vec3.x * CachedTransform.localScale.x, vec3.y * CachedTransform.localScale.y, vec3.z);
			
			// Because startPos is replaced after each move, diff holds only the motion since the
			// last drag event; y and z are reset to 0.
			Vector3 diff = vec3 - startPos;
			
			for (int i = 0; i < buttonTransforms.Count; i++)
			{
				buttonTransforms[i].localPosition = new Vector3(buttonTransforms[i].localPosition.x + diff.x, 0.0f, 0.0f);
			}
			
			startPos = vec3;
		}
	}

	int SortByXPos(Transform a, Transform b)
	{
		Vector3 vec3 = a.localPosition;
		return vec3.x.CompareTo(b.localPosition.x);
	}
}

/*
 * Scales and tilts a stage button according to its horizontal offset from its parent's origin,
 * every frame after movement.
 */
using UnityEngine;

public class MainUIStageButton : MonoBehaviour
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

	GameObject cachedGameObject;
	public GameObject CachedGameObject
	{
		get
		{
			if (cachedGameObject == null)
			{
				cachedGameObject = gameObject;
			}
			return cachedGameObject;
		}
	}

	float buttonGap = 210.0f;
	
	float centerScaleFactor = 1.25f;
	float sideScaleFactor = 0.75f;

	float sideAngle = 10.0f;

	float scaleFactor;
	float rotateFactor;

	UISpriteData spriteData;
	UISprite sprite;

	void Start()
    {
		// Per-unit factors over one button gap: at x = 210 the scale is 1.25 − 0.5 = 0.75 and the
		// angle is 10 degrees; beyond that the scale keeps falling, for example 0.25 at x = 420.
		scaleFactor = (centerScaleFactor - sideScaleFactor) / buttonGap;
		rotateFactor = sideAngle / buttonGap;

		sprite = GetComponent<UISprite>();
		spriteData = sprite.GetAtlasSprite();
    }

    void LateUpdate()
    {
		float scale = centerScaleFactor - Mathf.Abs(CachedTransform.localPosition.x) * scaleFactor;
		// Size comes from the atlas sprite's own dimensions each frame, so the scaling does not
		// accumulate.
		sprite.width = (int)(spriteData.width * scale);
		sprite.height = (int)(spriteData.height * scale);

		float angle = CachedTransform.localPosition.x * rotateFactor;
		cachedTransform.localEulerAngles = new Vector3(0.0f, 0.0f, -angle);
    }
}

/*
 * Each frame sets this object's rotation to the camera's rotation times a fixed offset that turns
 * local +Z onto Normal. Normal and m_Camera are read only in Start; if no camera is set there, the
 * object never rotates.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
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

	public Camera m_Camera;
	
	public Vector3 Normal;
	protected Quaternion direction;
	protected Transform CamCacheTrans;

	void Start()
	{
		direction = Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, 1.0f), Normal);
		if (m_Camera != null)
		{
			CamCacheTrans = m_Camera.transform;
			CachedTransform.rotation = CamCacheTrans.rotation * direction;
		}
	}

	void OnEnable()
	{
		UpdatePosition();
	}

	void Update()
	{
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		if (CamCacheTrans == null)
		{
			return;
		}

		CachedTransform.rotation = CamCacheTrans.rotation * direction;
	}
}

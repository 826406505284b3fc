using UnityEngine;

/// <summary>
/// A component of which one instance is used. Instance returns the live one: the cached one, else
/// one already in the scene, else a new GameObject named after the type with the component added,
/// kept across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (T)Object.FindObjectOfType(typeof(T));
				if (_instance == null)
				{
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
					DontDestroyOnLoad(_instance.gameObject);
				}
			}
			return _instance;
		}
	}

	public static T instance
	{
		get { return Instance; }
	}

	/// <summary>
	/// Forgets the instance when it is the one being destroyed, so the next Instance finds or
	/// creates another.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}

using UnityEngine;

/// <summary>
/// Tooltip showing data of type T. The tooltip standing in the scene registers itself for T;
/// Show puts it over the target with the data, and it hides again once the touch changes (the
/// release of the press that showed it, or the next press).
/// </summary>
public abstract class TooltipBase<T> : MonoBehaviour
{
	private static TooltipBase<T> current;

	private bool pressedAtShow;

	public abstract void OnShow(T info);

	protected virtual void Awake()
	{
		current = this;
		NGUITools.SetActive(gameObject, false);
	}

	protected virtual void OnDestroy()
	{
		if (current == this)
			current = null;
	}

	void Update()
	{
		if (Input.GetMouseButton(0) != pressedAtShow)
			Hide(false);
	}

	public static void Show(GameObject target, T info)
	{
		if (current == null || target == null)
			return;
		NGUITools.SetActive(current.gameObject, true);
		current.transform.position = target.transform.position;
		current.pressedAtShow = Input.GetMouseButton(0);
		current.OnShow(info);
	}

	public static void Hide(bool isImmediately)
	{
		if (current != null)
			NGUITools.SetActive(current.gameObject, false);
	}
}

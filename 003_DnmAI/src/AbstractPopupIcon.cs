/*
 * Base for popup icons: Show displays data for a duration, then invokes the callback with itself;
 * Clean resets the icon.
 */
using UnityEngine;
using System;

public abstract class AbstractPopupIcon : MonoBehaviour {
	
	public abstract void Show(object data, float duration, Action<AbstractPopupIcon> callback = null);
	
	public abstract void Clean();
	
}

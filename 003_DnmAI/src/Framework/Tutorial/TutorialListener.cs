using System;
using UnityEngine;

namespace Galnevia.Tutorial
{
	/// <summary>
	/// Reports the UI events the camera sends to its object (click, press) and its destruction, so a
	/// tutorial step can wait on an object it does not own.
	/// </summary>
	public class TutorialListener : MonoBehaviour
	{
		public event Action ClickEvent;
		public event Action<bool> PressEvent;
		public event Action DestroyEvent;

		/// <summary>The object's listener, added when missing.</summary>
		public static TutorialListener Get(GameObject go)
		{
			TutorialListener listener = go.GetComponent<TutorialListener>();
			if (listener == null)
				listener = go.AddComponent<TutorialListener>();
			return listener;
		}

		void OnClick()
		{
			if (ClickEvent != null)
				ClickEvent();
		}

		void OnPress(bool isPressed)
		{
			if (PressEvent != null)
				PressEvent(isPressed);
		}

		void OnDestroy()
		{
			if (DestroyEvent != null)
				DestroyEvent();
		}
	}
}

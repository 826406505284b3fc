using System;
using UnityEngine;

namespace Galnevia.Tutorial
{
	/// <summary>
	/// The tutorial's tip. TutorialManager activates it and calls Show; Hide fades it out (or hides
	/// it at once) and then calls back.
	/// </summary>
	public abstract class TutorialTipBase : MonoBehaviour
	{
		private const float FADE_DURATION = 0.15f;

		private Action hideCallback;

		/// <summary>Fills the tip with data and places it by target (null: where it stands).</summary>
		public abstract void OnShow(object data, Transform target);

		public void Show(object data, Transform target)
		{
			hideCallback = null;
			TweenAlpha tween = TweenAlpha.Begin(gameObject, FADE_DURATION, 1f);
			EventDelegate.Remove(tween.onFinished, HideEndHandler);
			OnShow(data, target);
		}

		public void Hide(bool isImmediately, Action callback)
		{
			hideCallback = callback;
			if (isImmediately || !gameObject.activeInHierarchy)
			{
				TweenAlpha tween = GetComponent<TweenAlpha>();
				if (tween != null)
				{
					EventDelegate.Remove(tween.onFinished, HideEndHandler);
					tween.enabled = false;
				}
				HideEndHandler();
				return;
			}
			TweenAlpha fade = TweenAlpha.Begin(gameObject, FADE_DURATION, 0f);
			EventDelegate.Add(fade.onFinished, HideEndHandler, true);
		}

		private void HideEndHandler()
		{
			NGUITools.SetActive(gameObject, false);
			Action callback = hideCallback;
			hideCallback = null;
			if (callback != null)
				callback();
		}
	}
}

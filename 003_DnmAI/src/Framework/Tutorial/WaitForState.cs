using System;
using UnityEngine;

namespace Galnevia.Tutorial
{
	/// <summary>
	/// Waits until the named level is loaded, the tutorial's UI stands in it and no page is in
	/// transition.
	/// </summary>
	public class WaitForTutorialUI : UpdateOperation
	{
		private string levelName;

		public WaitForTutorialUI(string levelName, float timeout = -1f)
			: base(timeout)
		{
			this.levelName = levelName;
		}

		protected override void OnUpdate()
		{
			if (Application.loadedLevelName == levelName
				&& TutorialManager.Instance.TutorialCamera != null
				&& !Singleton<UIManager>.Instance.IsPageTransition)
			{
				Done();
			}
		}
	}

	/// <summary>
	/// Waits until no tween on the object or its children is playing. The object going away
	/// cancels the step.
	/// </summary>
	public class WaitForTweener : UpdateOperation
	{
		private GameObject target;

		public WaitForTweener(GameObject target, float timeout = -1f)
			: base(timeout)
		{
			this.target = target;
		}

		protected override void OnUpdate()
		{
			if (target == null)
			{
				Stop();
				return;
			}
			foreach (UITweener tween in target.GetComponentsInChildren<UITweener>())
			{
				if (tween.enabled)
					return;
			}
			Done();
		}
	}

	/// <summary>
	/// Waits until the object is active (or inactive) in the hierarchy. The object going away
	/// cancels the step.
	/// </summary>
	public class WaitForObjectActived : UpdateOperation
	{
		private GameObject target;
		private bool active;

		public WaitForObjectActived(GameObject target, bool active, float timeout = -1f)
			: base(timeout)
		{
			this.target = target;
			this.active = active;
		}

		protected override void OnUpdate()
		{
			if (target == null)
			{
				Stop();
				return;
			}
			if (target.activeInHierarchy == active)
				Done();
		}
	}

	/// <summary>
	/// Waits until an object of the given component type exists.
	/// </summary>
	public class WaitForObjectCreated : UpdateOperation
	{
		private Type type;

		public WaitForObjectCreated(Type type, float timeout = -1f)
			: base(timeout)
		{
			this.type = type;
		}

		protected override void OnUpdate()
		{
			if (UnityEngine.Object.FindObjectOfType(type) != null)
				Done();
		}
	}
}

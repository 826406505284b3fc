using System;
using UnityEngine;

namespace Galnevia.Tutorial
{
	/// <summary>
	/// Waits for the player to tap the target: its press when isPress, else its click. The target
	/// going away cancels the step.
	/// </summary>
	public class WaitForClick : UpdateOperation
	{
		protected GameObject target;
		private TutorialListener listener;
		private bool isPress;

		public WaitForClick(GameObject target, bool isPress = true)
			: base(-1f)
		{
			this.target = target;
			this.isPress = isPress;
			listener = TutorialListener.Get(target);
			listener.ClickEvent += ClickHandler;
			listener.PressEvent += PressHandler;
			listener.DestroyEvent += Stop;
		}

		private void ClickHandler()
		{
			if (!isPress)
				Done();
		}

		private void PressHandler(bool isPressed)
		{
			if (isPress && isPressed)
				Done();
		}

		protected override void OnUpdate()
		{
		}

		protected override void Clean()
		{
			if (listener != null)
			{
				listener.ClickEvent -= ClickHandler;
				listener.PressEvent -= PressHandler;
				listener.DestroyEvent -= Stop;
				listener = null;
			}
		}
	}

	/// <summary>
	/// Waits for a click on the target with the tip shown by it (or by tipTarget). With useMask the
	/// screen is darkened and the target raised above the mask.
	/// </summary>
	public class WaitForClickWithTip : WaitForClick
	{
		private bool useMask;

		public WaitForClickWithTip(GameObject target, object tip, Transform tipTarget = null, bool useMask = true)
			: base(target, false)
		{
			this.useMask = useMask;
			if (useMask)
			{
				TutorialManager.Instance.ShowMask();
				TutorialManager.Instance.MoveToTutorial(target);
			}
			TutorialManager.Instance.ShowTip(tip, tipTarget != null ? tipTarget : target.transform);
		}

		protected override void Clean()
		{
			TutorialManager.Instance.HideTip();
			if (useMask)
			{
				TutorialManager.Instance.HideMask();
				TutorialManager.Instance.MoveToUI(target);
			}
			base.Clean();
		}
	}

	/// <summary>
	/// Waits for a tap anywhere on the screen: a press followed by its release.
	/// </summary>
	public class WaitForClickAny : UpdateOperation
	{
		private bool lastPressed;

		public WaitForClickAny()
			: base(-1f)
		{
		}

		protected override void OnUpdate()
		{
			bool pressed = Input.GetMouseButton(0);
			if (lastPressed && !pressed)
				Done();
			else
				lastPressed = pressed;
		}
	}

	/// <summary>
	/// Shows a tip (by the target, or at the centre) and waits for a tap anywhere. With useMask the
	/// screen is darkened and the target, if any, raised above the mask.
	/// </summary>
	public class WaitForClickAnyWithTip : WaitForClickAny
	{
		private GameObject target;
		private bool useMask;

		public WaitForClickAnyWithTip(object tip, bool useMask = true)
			: this(null, tip, useMask)
		{
		}

		public WaitForClickAnyWithTip(GameObject target, object tip, bool useMask = true)
		{
			this.target = target;
			this.useMask = useMask;
			if (useMask)
			{
				TutorialManager.Instance.ShowMask();
				TutorialManager.Instance.MoveToTutorial(target);
			}
			if (target != null)
				TutorialManager.Instance.ShowTip(tip, target.transform);
			else
				TutorialManager.Instance.ShowTip(tip, Vector3.zero);
		}

		protected override void Clean()
		{
			TutorialManager.Instance.HideTip();
			if (useMask)
			{
				TutorialManager.Instance.HideMask();
				TutorialManager.Instance.MoveToUI(target);
			}
		}
	}
}

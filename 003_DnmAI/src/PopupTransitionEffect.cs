/// <summary>
/// Runs a 0.01-second empty tween when playing forward and reports completion immediately when
/// reversed. It calls the stored callback once when it ends, and Execute stops a running tween
/// first.
/// </summary>
public class PopupTransitionEffect : UIEffect
{
	private TweenOperation transition;
	private System.Action<IOperation> callback;

	public override void Execute(System.Action<IOperation> callback = null)
	{
		if (IsRunning)
		{
			Stop();
		}

		this.callback = callback;
		if (!IsReverse)
		{
			var tween = TweenNull.Begin(gameObject, 0.01f);
			tween.onFinished.Clear();
			transition = new TweenOperation(tween);
			transition.Execute(TransitionEndHandler);
		}
		else
		{
			TransitionEndHandler(null);
		}
		
	}

	public override void Stop()
	{
		if (transition != null)
		{
			transition.Stop();
		}
	}

	public override bool IsRunning
	{
		get
		{
			return (transition != null)
				? transition.IsRunning
				: false;
		}
	}

	private void TransitionEndHandler(IOperation op)
	{
		// The callback is cleared before it is invoked, so a ToEnd after the tween has finished
		// cannot fire it a second time.
		var temp = callback;
		callback = null;
		if (temp != null)
		{
			temp(this);
		}
	}
	public override void ToEnd()
	{
		if (transition == null)
		{
			return;
		}

		transition.Stop();
		TransitionEndHandler(transition);
	}
}

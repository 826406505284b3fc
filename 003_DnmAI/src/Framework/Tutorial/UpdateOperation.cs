using UnityEngine;

namespace Galnevia.Tutorial
{
	/// <summary>
	/// Tutorial step polled every frame through UpdateState, which calls OnUpdate until the step
	/// calls Done or is stopped. A timeout of zero or more seconds cancels the step when it runs
	/// out; a negative timeout never does.
	/// </summary>
	public abstract class UpdateOperation : ITutorialOperation
	{
		private bool isDone;
		private bool isCancel;
		private float timeout;
		private float startTime;

		public bool IsDone { get { return isDone; } }
		public bool IsCancel { get { return isCancel; } }

		protected UpdateOperation(float timeout)
		{
			this.timeout = timeout;
			startTime = Time.realtimeSinceStartup;
		}

		protected abstract void OnUpdate();

		public void UpdateState()
		{
			if (isDone || isCancel)
				return;
			if (timeout >= 0 && Time.realtimeSinceStartup - startTime > timeout)
			{
				Debug.LogWarning("教學步驟逾時, type=" + GetType());
				Stop();
				return;
			}
			OnUpdate();
		}

		protected void Done()
		{
			if (isDone || isCancel)
				return;
			isDone = true;
			Clean();
		}

		public void Stop()
		{
			if (isDone || isCancel)
				return;
			isCancel = true;
			Clean();
		}

		/// <summary>Undoes what the step set up; runs once, when it is done or stopped.</summary>
		protected virtual void Clean()
		{
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// Plays a particle effect (an NcEffect prefab): puts a copy under the parent at the given local
/// position. With a duration of zero or more, the copy is removed after that time and the operation
/// completes; with a negative duration the effect keeps its own lifetime, the operation completes at
/// once and the copy stays until Stop.
/// </summary>
public class NcEffectOperation : IOperation
{
	private GameObject parent;
	private GameObject prefab;
	private Vector3 position;
	private bool hasPosition;
	private float duration;
	private GameObject instance;
	private float elapsed;
	private bool isRunning;
	private Action<IOperation> callback;

	public NcEffectOperation(GameObject parent, GameObject prefab, float duration)
	{
		this.parent = parent;
		this.prefab = prefab;
		this.duration = duration;
	}

	public NcEffectOperation(GameObject parent, GameObject prefab, Vector3 position, float duration)
		: this(parent, prefab, duration)
	{
		this.position = position;
		hasPosition = true;
	}

	public bool IsRunning
	{
		get { return isRunning; }
	}

	public void Execute(Action<IOperation> onComplete = null)
	{
		Stop();
		callback = onComplete;
		if (prefab != null && parent != null)
		{
			instance = NGUITools.AddChild(parent, prefab);
			if (hasPosition)
			{
				instance.transform.localPosition = position;
			}
		}
		if (instance == null || duration < 0f)
		{
			Finish();
			return;
		}
		elapsed = 0f;
		isRunning = true;
		Singleton<TickManager>.Instance.AddUpdateHandler(Tick, (int)TickManager.TickType.UI, false);
	}

	private void Tick(float delta)
	{
		elapsed += delta;
		if (elapsed >= duration)
		{
			RemoveInstance();
			Finish();
		}
	}

	/// <summary>Stops the timer and removes the effect copy; the completion is not called.</summary>
	public void Stop()
	{
		StopTimer();
		RemoveInstance();
		callback = null;
	}

	private void Finish()
	{
		StopTimer();
		Action<IOperation> temp = callback;
		callback = null;
		if (temp != null)
		{
			temp(this);
		}
	}

	private void StopTimer()
	{
		if (isRunning)
		{
			Singleton<TickManager>.Instance.RemoveUpdateHandler(Tick);
		}
		isRunning = false;
	}

	private void RemoveInstance()
	{
		if (instance != null)
		{
			NGUITools.Destroy(instance);
			instance = null;
		}
	}
}

/*
 * Disposable loading job that reports progress and raises a completion event.
 */
using System;

public interface ILoadableItem : IDisposable
{
	event Action OnComplete;

	event Action<float> OnProgress;

	bool IsDone { get; }

	float Progress { get ; }

}

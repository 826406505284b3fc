/*
 * Read-only view of a repeating timer: its delay, remaining time and counts.
 */
using System;

public interface ITimer
{
	event Action<ITimer> OnTimer;
	float Delay { get; }
	float Remain { get;}
	int RepeatCount { get; }

	int CurrentCount { get; }

	bool IsRunning { get; }
}

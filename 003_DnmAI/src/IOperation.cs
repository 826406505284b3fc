/*
 * Operation that can be started and stopped, and reports to an optional callback when done.
 */
using System;

public interface IOperation
{
	bool IsRunning { get; }

	void Execute(Action<IOperation> onComplete = null);

	void Stop();
}

/*
 * Source of a notification count that signals whenever the count changes.
 */
using System;

public interface INotifyCounter
{
	event Action NotifyCountChangedEvent;
	int NotifyCount { get; }
}

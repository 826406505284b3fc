using System;
using System.Collections.Generic;

/// <summary>
/// Global event hub: listeners register by event name and receive every GameEvent dispatched
/// under that name, in the order the Signal keeps (higher priority first).
/// </summary>
public static class GameEventManager
{
	private static readonly Dictionary<string, Signal<GameEvent>> signals = new Dictionary<string, Signal<GameEvent>>();

	public static void AddEventListener(string eventName, Action<GameEvent> handler)
	{
		Signal<GameEvent> signal;
		if (!signals.TryGetValue(eventName, out signal))
		{
			signal = new Signal<GameEvent>();
			signals.Add(eventName, signal);
		}
		signal.AddHandler(handler);
	}

	public static void RemoveEventListener(string eventName, Action<GameEvent> handler)
	{
		Signal<GameEvent> signal;
		if (signals.TryGetValue(eventName, out signal))
		{
			signal.RemoveHandler(handler);
		}
	}

	public static void DispatchEvent(GameEvent evt)
	{
		Signal<GameEvent> signal;
		if (evt != null && evt.name != null && signals.TryGetValue(evt.name, out signal))
		{
			signal.Dispatch(evt);
		}
	}
}

using System;
using System.Collections.Generic;

namespace Galnevia.Common
{
	/// <summary>
	/// One Signal per key type: handlers of a type run by descending priority, once-handlers are
	/// removed after firing, and handlers may add or remove handlers while a dispatch runs.
	/// </summary>
	public class SignalDispatcher
	{
		private readonly Dictionary<Type, Signal<object>> signals = new Dictionary<Type, Signal<object>>();

		public void AddHandler(Type type, Action<object> handler, int priority = 0, bool isOnce = false)
		{
			Signal<object> signal;
			if (!signals.TryGetValue(type, out signal))
			{
				signal = new Signal<object>();
				signals.Add(type, signal);
			}
			signal.AddHandler(handler, priority, isOnce);
		}

		public void RemoveHandler(Type type, Action<object> handler)
		{
			Signal<object> signal;
			if (signals.TryGetValue(type, out signal))
			{
				signal.RemoveHandler(handler);
			}
		}

		public void Dispatch(Type type, object data)
		{
			Signal<object> signal;
			if (signals.TryGetValue(type, out signal))
			{
				signal.Dispatch(data);
			}
		}
	}
}

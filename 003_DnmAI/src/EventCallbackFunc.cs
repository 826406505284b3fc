/// <summary>
/// Callback signature for handlers that receive a GameEvent when it fires.
/// </summary>
public delegate void EventCallbackFunc(GameEvent evt);

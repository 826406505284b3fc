/*
 * Event types that carry gesture data through GameEventManager. Each constructor stores the event
 * name with finger positions and, for rotation, an angle. The static strings are the names that
 * listeners match on. Property setters are private, so values are fixed once an event is
 * constructed.
 */
using UnityEngine;

/// <summary>
/// Carries only a name. FingerGesture turns its gesture processing on or off by comparing that name
/// with the two strings below.
/// </summary>
public class EnabledGestureEvent : GameEvent {
	
	public EnabledGestureEvent(string name) {
		this.name = name;
	}
	
	public static string ENABLE_GESTURE_EVENT = "EnableGestureEvent";
	public static string DISABLE_GESTURE_EVENT = "DisableGesureEvent";
}

public class PinchGestureEvent : GameEvent
{
	public PinchGestureEvent(string name , Vector2 finger0Position , Vector2 finger1Position )
	{
		this.name = name;
		Finger0Position = finger0Position;
		Finger1Position = finger1Position;
	}
	
	/// <summary>
	/// One class serves all three pinch stages, and the name tells them apart.
	/// </summary>
	public static string PINCH_BEGIN_GESTURE_EVENT = "PinchBeginGestureEvent";
	public static string PINCH_MOVED_GESTURE_EVENT = "PinchMovedGestureEvent";
	public static string PINCH_END_GESTURE_EVENT = "PinchEndGestureEvent";
	
	public Vector2 Finger0Position { get; private set; }
	
	public Vector2 Finger1Position { get; private set; }
}

public class RotationBeginGestureEvent : GameEvent
{
	public RotationBeginGestureEvent(string name , Vector2 finger0Position , Vector2 finger1Position )
	{
		this.name = name;
		Finger0Position = finger0Position;
		Finger1Position = finger1Position;
	}
	
	public static string ROTATION_BEGIN_GESTURE_EVENT = "RotationBeginGestureEvent";
	
	public Vector2 Finger0Position { get; private set; }
	public Vector2 Finger1Position { get; private set; }
}

public class RotationMovedGestureEvent : GameEvent
{
	public RotationMovedGestureEvent(string name , Vector2 finger0Position , Vector2 finger1Position , float deltaAngle )
	{
		this.name = name;
		Finger0Position = finger0Position;
		Finger1Position = finger1Position;
		DeltaAngle = deltaAngle;
	}
	
	public static string ROTATION_MOVED_GESTURE_EVENT = "RotationMovedGestureEvent";
	
	public Vector2 Finger0Position { get; private set; }
	public Vector2 Finger1Position { get; private set; }
	
	/// <summary>
	/// Signed degrees from computeAngle for a single frame; counterclockwise turns are negative.
	/// </summary>
	public float DeltaAngle { get; private set; }
}

public class RotationEndGestureEvent : GameEvent
{
	public RotationEndGestureEvent(string name , Vector2 finger0Position , Vector2 finger1Position , float totalAngle )
	{
		this.name = name;
		Finger0Position = finger0Position;
		Finger1Position = finger1Position;
		TotalAngle = totalAngle;
	}
	
	public static string ROTATION_END_GESTURE_EVENT = "RotationEndGestureEvent";
	
	public Vector2 Finger0Position { get; private set; }
	public Vector2 Finger1Position { get; private set; }
	
	/// <summary>
	/// Angle from the two-finger start positions to the positions at release, with the same sign
	/// convention.
	/// </summary>
	public float TotalAngle { get; private set; }
}

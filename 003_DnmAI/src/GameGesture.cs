/*
 * Event payloads for touch gestures: drag, two-finger drag, long press, tap, double tap and swipe.
 * Each class offers static name strings for its event kinds. Each constructor stores the given
 * name in the inherited name field along with read-only positions, and it does not check that name
 * against those strings.
 */
using UnityEngine;
using Galnevia.Common;

public class DragGestureEvent : GameEvent
{
	public static string DRAG_BEGIN_GESTURE_EVENT = "DragBeginGestureEvent";
	public static string DRAG_MOVED_GESTURE_EVENT = "DragMovedGestureEvent";
	public static string DRAG_END_GESTURE_EVENT = "DragEndGestureEvent";
	public static string TWO_FINGER_DRAG_BEGIN_GESTURE_EVENT = "TwoFingerDragBeginGestureEvent";
	public static string TWO_FINGER_DRAG_MOVED_GESTURE_EVENT = "TwoFingerDragMovedGestureEvent";
	public static string TWO_FINGER_DRAG_END_GESTURE_EVENT = "TwoFingerDragEndGestureEvent";

	public Vector2 StartPosition { get; private set; }
	public Vector2 Position { get; private set; }
	public Vector2 StartPosition2 { get; private set; }
	public Vector2 Position2 { get; private set; }

	public DragGestureEvent(string name, Vector2 startPosition, Vector2 position)
	{
		this.name = name;
		this.StartPosition = startPosition;
		this.Position = position;
	}
	/// <summary>
	/// The two-finger form also fills the second touch's start and current positions; after the
	/// three-argument constructor they stay at Vector2.zero.
	/// </summary>
	public DragGestureEvent(string name,
		 Vector2 startPosition, Vector2 position,
		 Vector2 startPosition2, Vector2 position2)
	{
		this.name = name;
		this.StartPosition = startPosition;
		this.Position = position;
		this.StartPosition2 = startPosition2;
		this.Position2 = position2;
	}

}

public class LongPressGestureEvent : GameEvent
{
	public static string LONG_PRESS_GESTURE_EVENT = "LongPressGestureEvent";

	public Vector2 Position { get; private set; }

	public LongPressGestureEvent(string name, Vector2 position)
	{
		this.name = name;
		this.Position = position;
	}
}

public class TapGestureEvent : GameEvent
{
	/// <summary>
	/// Single and double taps share this class and differ only in the name passed to the
	/// constructor.
	/// </summary>
	public static string TAP_GESTURE_EVENT = "TapGestureEvent";
	public static string DOUBLE_TAP_GESTURE_EVENT = "DoubleTapGestureEvent";

	public Vector2 Position { get; private set; }

	public TapGestureEvent(string name, Vector2 position)
	{
		this.name = name;
		this.Position = position;
	}
}

public class SwipeGustureEvent : GameEvent
{
	public static string SWIPE_GESTURE_EVENT = "SwipeGestureEvent";

	public Vector2 StartPosition { get; private set; }
	public Vector2 Direction { get; private set; }
	public float Velocity { get; private set; }

	/// <summary>
	/// Direction and velocity are stored as given, with no normalizing or range check.
	/// </summary>
	public SwipeGustureEvent(string name, 
		Vector2 startPosition,
		Vector2 direction, 
		float velocity)
	{
		this.name = name;
		this.StartPosition = startPosition;
		this.Direction = direction;
		this.Velocity = velocity;
	}
}

/*
 * Turns raw touch input into gesture events sent through GameEventManager, and does so only after
 * an enable event has switched it on. Each frame, Update reads Input.touchCount and acts only on
 * exactly one or exactly two touches. One finger produces tap, double tap, drag, swipe and long
 * press. Two fingers produce two-finger drag, pinch and rotation. Start positions, start time, the
 * previous phase and the previous finger distance are kept in fields between frames, and the one-
 * and two-finger branches share the finger-0 start and phase fields. The Fire methods only wrap
 * values in named event objects and dispatch them.
 */
using UnityEngine;

public class FingerGesture : MonoBehaviour {
	
	
	/// <summary>
	/// Phase of finger 0 in the previous handled frame. The long-press check reads it, and the
	/// two-finger branch also overwrites it.
	/// </summary>
	private TouchPhase m_F0LastPhase;
	private TouchPhase m_F1LastPhase;
	
	/// <summary>
	/// 上一个finger0的位置
	/// </summary>
	private Vector2 m_F0LastPosition;
	
	/// <summary>
	/// 上一个finger1的位置
	/// </summary>
	private Vector2 m_F1LastPosition;
	
	/// <summary>
	/// 当触点开始出现时记录开始时间此时间用来计算滑动速度
	/// </summary>
	private float m_F0StartTime;
	
	/// <summary>
	/// 用来计算双指缩放的参数存储上一次finger0和finger1的距离
	/// </summary>
	private float m_LastF0F1Dist = 0;
	
	/// <summary>
	/// finger0开始移动时的位置
	/// </summary>
	private Vector2 m_F0StartPosition;
	
	/// <summary>
	/// finger1开始移动时的位置
	/// </summary>
	private Vector2 m_F1StartPosition;
	
	
	/// <summary>
	/// Starts false, so no gesture is reported until an ENABLE_GESTURE_EVENT arrives.
	/// </summary>
	private bool IsEnabeld = false;
	
	public void Awake()
	{
		// Both names go to the same handler, which tells them apart by the event name.
		GameEventManager.AddEventListener( EnabledGestureEvent.ENABLE_GESTURE_EVENT, OnEnableEvent);
		GameEventManager.AddEventListener( EnabledGestureEvent.DISABLE_GESTURE_EVENT, OnEnableEvent);
	}
	
	public void OnDestroy()
	{
		// Unregisters the same handler for both names, mirroring Awake.
		GameEventManager.RemoveEventListener( EnabledGestureEvent.ENABLE_GESTURE_EVENT, OnEnableEvent);
		GameEventManager.RemoveEventListener( EnabledGestureEvent.DISABLE_GESTURE_EVENT, OnEnableEvent);
	}
	
	public void Update()
	{
		if( IsEnabeld == false )
		{
			return;
		}
		
		// Zero touches, or three or more, do nothing here and leave all stored state unchanged.
		int count = Input.touchCount;
		if( count == 1 )
		{
			Touch touch = Input.GetTouch(0);
			if( touch.phase == TouchPhase.Began )
			{
				// The second tap of a double tap fires a tap first and then a double tap, so
				// listeners receive both events.
				if( touch.tapCount >= 1 )
				{
					FireOnTap( touch.position );
					
					if( touch.tapCount == 2 )
					{
						FireOnDoubleTap(touch.position);
					}
				}
				
				// The start time and position stored here feed the swipe velocity and every drag
				// event until the finger lifts.
				m_F0StartTime = Time.time;
				m_F0StartPosition = touch.position;
				
				// Drag begin passes the start position as both the start and the current position.
				FireOnDragBegin(m_F0StartPosition , m_F0StartPosition);
			}
			else if( touch.phase == TouchPhase.Ended )
			{
				Vector2 direction = touch.position - m_F0StartPosition;
				float dist = Vector2.Distance( touch.position , m_F0StartPosition);
				
				float deltaTime = Time.time - m_F0StartTime;
				// Velocity is straight-line distance over elapsed seconds: start (100,100), end
				// (400,500) and 0.25 s give distance 500, velocity 2000 pixels per second and
				// direction (0.6,0.8).
				float velocity = dist / deltaTime;
				// Every single-finger release fires a swipe and then drag end, whatever the
				// distance moved.
				FireOnSwip( m_F0StartPosition ,  direction.normalized , velocity );
				
				FireOnDragEnd(m_F0StartPosition , touch.position);
			}
			else if( touch.phase == TouchPhase.Moved  )
			{
				FireOnDragMoved( m_F0StartPosition , touch.position );
			}
			else if( touch.phase == TouchPhase.Stationary )
			{
				//手指静止,如果前一帧是 Stationary 则视为 Long Press
				if( m_F0LastPhase == TouchPhase.Stationary )
				{
					// Fires on every frame from the second consecutive stationary frame on, not
					// just once.
					FireOnLongPress(touch.position);
				}
			}
			
			m_F0LastPosition = touch.position;
			m_F0LastPhase = touch.phase;
		}
		else if( count == 2 )
		{
			Touch f0 = Input.GetTouch(0);
			Touch f1 = Input.GetTouch(1);
			
			Vector2 f0_movedirection = f0.deltaPosition.normalized;
			Vector2 f1_movedirection = f1.deltaPosition.normalized;
			
			float curF0F1Dist = Vector3.Distance( f0.position , f1.position);
			
			// A new finger on either touch resets both start positions. Because this check comes
			// first, it wins over Moved and Ended in the same frame.
			if( f0.phase == TouchPhase.Began || f1.phase == TouchPhase.Began )
			{
				m_F0StartPosition = f0.position;
				m_F1StartPosition = f1.position;
				FireOnTwoFingerDragBegin( m_F0StartPosition , m_F0StartPosition , m_F1StartPosition , m_F1StartPosition );
			}
			else if( f0.phase == TouchPhase.Moved && f1.phase == TouchPhase.Moved )
			{
				// The dot product of the unit move directions is negative when the fingers move
				// more than 90 degrees apart. That case is treated as pinch and rotation. If only
				// one finger moved, nothing fires in this frame.
				float dot = Vector3.Dot( f0_movedirection , f1_movedirection );
				
				// m_LastF0F1Dist holds the previous two-finger frame's distance and is 0 before
				// the first one.
				float F0F1DistDelta = curF0F1Dist - m_LastF0F1Dist;
				
				//两个手指方向相反 -- 缩放·旋转
				if( dot < 0 )
				{
					if( F0F1DistDelta != 0 )
					{
						// Pinch begin is sent on every opposing-move frame in which the distance
						// changed, using the previous-frame positions (position minus
						// deltaPosition).
						FireOnPinchBegin( f0.position - f0.deltaPosition , f1.position - f1.deltaPosition );
					}
					
					//双指缩放
					FirePinchMoved( f0.position , f1.position );
					
					//计算旋转角度
					float deltaAngle = computeAngle( f0.position , f1.position , f0.position - f0.deltaPosition , f1.position - f1.deltaPosition);
					FireOnRotationMoved( f0.position , f1.position , deltaAngle );
					
				}
				
				// Fires whenever both fingers moved, whether or not they moved in opposite
				// directions.
				FireOnTwoFingerDragMoved( m_F0StartPosition , f0.position , m_F1StartPosition , f1.position );
			}
			else if( f0.phase == TouchPhase.Ended || f1.phase == TouchPhase.Ended )
			{
				FirePinchEnd( f0.position , f1.position );
				
				// The total angle is measured from the stored start positions to the positions at
				// release.
				float angle = computeAngle( f0.position , f1.position , m_F0StartPosition , m_F1StartPosition );
				
				FireOnRotationEnd( f0.position , f1.position , angle );
				
				FireOnTwoFingerDragEnd( m_F0StartPosition , f0.position , m_F1StartPosition , f1.position );
				
			}
			
			// Stored after handling, so the next frame's distance delta is compared against this
			// frame.
			m_LastF0F1Dist = curF0F1Dist;
			m_F0LastPhase = f0.phase;
			m_F1LastPhase = f1.phase;
			m_F0LastPosition = f0.position;
			m_F1LastPosition = f1.position;
		}
	}
	
	
	/// <summary>
	/// Returns a signed angle in degrees for the turn about the midpoint. Each finger's offset from
	/// the old midpoint is compared with its offset from the new midpoint. The Vector2 inputs
	/// become Vector3 with z 0, so cross z equals x1*y2 - y1*x2, which is positive for a
	/// counterclockwise turn. Only the finger with the larger cross z is used. Example: old fingers
	/// at (0,0) and (2,0), new at (1,-1) and (1,1); both midpoints are (1,0), and both cross z
	/// values are 1. The angle is 90, and the result is -90.
	/// </summary>
	private float computeAngle( Vector2 f0Pos , Vector2 f1Pos , Vector2 f0LastPos , Vector2 f1LastPos )
	{
		Vector2 center1 = (f0LastPos + f1LastPos) /2;
		Vector2 center2 = (f0Pos + f1Pos)/2;
		
		Vector3 cross1 = Vector3.Cross( f0LastPos - center1 , f0Pos - center2);
		Vector3 cross2 = Vector3.Cross( f1LastPos - center1 , f1Pos - center2);
		
		float sin = cross1.z;
		
		Vector2 startPos = f0LastPos;
		Vector2 endPos = f0Pos;
		
		if( cross2.z > cross1.z )
		{
			sin = cross2.z;
			startPos = f1LastPos;
			endPos = f1Pos;
		}
		
		// Vector3.Angle gives 0 to 180 degrees with no sign, so the direction comes only from the
		// cross z held in sin.
		float angle = Vector3.Angle(startPos - center1 , endPos - center2);
		
		if( sin > 0 )
		{
			angle = -angle;
		}
		
		return angle;
	}
	
	
	
	
	
	private void FireOnTap(Vector2 pos)
	{
		GameEventManager.DispatchEvent( new TapGestureEvent( TapGestureEvent.TAP_GESTURE_EVENT , pos) );
	}
	
	private void FireOnDoubleTap(Vector2 pos)
	{
		GameEventManager.DispatchEvent( new TapGestureEvent( TapGestureEvent.DOUBLE_TAP_GESTURE_EVENT , pos) );
	}
	
	
	private void FireOnSwip( Vector2 startPos , Vector2 direction , float velocity )
	{
		GameEventManager.DispatchEvent( new SwipeGustureEvent( SwipeGustureEvent.SWIPE_GESTURE_EVENT , startPos , direction , velocity ) );
	}
	
	private void FireOnLongPress( Vector2 pos )
	{
		GameEventManager.DispatchEvent( new LongPressGestureEvent(LongPressGestureEvent.LONG_PRESS_GESTURE_EVENT , pos));
	}
	
	private void FireOnPinchBegin(Vector2 finger0Pos , Vector2 finger1Pos)
	{
		GameEventManager.DispatchEvent( new PinchGestureEvent( PinchGestureEvent.PINCH_BEGIN_GESTURE_EVENT , finger0Pos , finger1Pos ));
	}
	
	
	private void FirePinchMoved(Vector2 finger0Pos , Vector2 finger1Pos)
	{
		GameEventManager.DispatchEvent( new PinchGestureEvent( PinchGestureEvent.PINCH_MOVED_GESTURE_EVENT , finger0Pos , finger1Pos ));
	}
	
	private void FirePinchEnd(Vector2 finger0Pos , Vector2 finger1Pos)
	{
		GameEventManager.DispatchEvent( new PinchGestureEvent( PinchGestureEvent.PINCH_END_GESTURE_EVENT , finger0Pos , finger1Pos ));
	}
	
	private void FireOnDragBegin( Vector2 startPosition , Vector2 position )
	{
		GameEventManager.DispatchEvent( new DragGestureEvent(DragGestureEvent.DRAG_BEGIN_GESTURE_EVENT , startPosition , position));
	}
	
	private void FireOnDragMoved( Vector2 startPosition , Vector2 position )
	{
		GameEventManager.DispatchEvent( new DragGestureEvent(DragGestureEvent.DRAG_MOVED_GESTURE_EVENT , startPosition , position));
	}
	
	private void FireOnDragEnd( Vector2 startPosition , Vector2 position )
	{
		GameEventManager.DispatchEvent( new DragGestureEvent(DragGestureEvent.DRAG_END_GESTURE_EVENT , startPosition , position));
	}
	
	private void FireOnTwoFingerDragBegin( Vector2 startPosition , Vector2 position , Vector2 startPosition2 , Vector2 position2 )
	{
		GameEventManager.DispatchEvent( new DragGestureEvent(DragGestureEvent.TWO_FINGER_DRAG_BEGIN_GESTURE_EVENT , startPosition , position , startPosition2 , position2  ));
	}
	
	private void FireOnTwoFingerDragMoved( Vector2 startPosition , Vector2 position , Vector2 startPosition2 , Vector2 position2)
	{
		GameEventManager.DispatchEvent( new DragGestureEvent(DragGestureEvent.TWO_FINGER_DRAG_MOVED_GESTURE_EVENT , startPosition , position, startPosition2 , position2 ));
	}
	
	private void FireOnTwoFingerDragEnd( Vector2 startPosition , Vector2 position , Vector2 startPosition2 , Vector2 position2)
	{
		GameEventManager.DispatchEvent( new DragGestureEvent(DragGestureEvent.TWO_FINGER_DRAG_END_GESTURE_EVENT , startPosition , position, startPosition2 , position2 ));
	}
	
	private void FireOnRotationBegin( Vector2 f0Position , Vector2 f1Position )
	{
		GameEventManager.DispatchEvent( new RotationBeginGestureEvent(RotationBeginGestureEvent.ROTATION_BEGIN_GESTURE_EVENT , f0Position , f1Position));
	}
	
	private void FireOnRotationMoved( Vector2 f0Position , Vector2 f1Position , float deltaAngle )
	{
		GameEventManager.DispatchEvent( new RotationMovedGestureEvent(RotationMovedGestureEvent.ROTATION_MOVED_GESTURE_EVENT , f0Position , f1Position , deltaAngle));
	}
	
	private void FireOnRotationEnd( Vector2 f0Position , Vector2 f1Position , float totalAngle )
	{
		GameEventManager.DispatchEvent( new RotationEndGestureEvent(RotationEndGestureEvent.ROTATION_END_GESTURE_EVENT , f0Position , f1Position , totalAngle));
	}
	
	
	
	
	/// <summary>
	/// Any name other than the two below leaves the flag unchanged.
	/// </summary>
	private void OnEnableEvent( GameEvent evt ) {
		if (evt.name == EnabledGestureEvent.ENABLE_GESTURE_EVENT) {	
			IsEnabeld = true;
		} else if (evt.name == EnabledGestureEvent.DISABLE_GESTURE_EVENT) {
			IsEnabeld = false;
		}
	}
}

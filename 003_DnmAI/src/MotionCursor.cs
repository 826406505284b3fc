/*
 * Bobs an object back and forth. On enable, it starts a ping-pong position tween from the local
 * position captured in Awake to a point Movement units away in Direction. On disable, it stops the
 * tween and snaps back to that start.
 */
using UnityEngine;

public class MotionCursor : MonoBehaviour {
  public int Movement = 20;
  public float Duration = 1f;
  public MoveDirection Direction = MoveDirection.LEFT;
  public UITweener.Method Method = UITweener.Method.Linear;

  private TweenPosition tween;
  private Vector3 fromPos;
  private Transform cachedTrans;

  public enum MoveDirection
  {
    LEFT,
    RIGHT,
    UP,
    DOWN
  }

  void Awake()
  {
    cachedTrans = transform;
    fromPos = cachedTrans.localPosition;
  }

  void OnEnable()
  {
    playMotion();
  }

  void OnDisable()
  {
    stopMotion();
    cachedTrans.localPosition = fromPos;
  }
 
  public void playMotion()
  {
    // UP adds to y and DOWN subtracts, so Movement 20 with UP from (0,0,0) tweens to (0,20,0).
    Vector3 end = fromPos;
    if (Direction == MoveDirection.LEFT)
      end.x -= Movement;
    else if (Direction == MoveDirection.RIGHT)
      end.x += Movement;
    else if (Direction == MoveDirection.UP)
      end.y += Movement;
    else if (Direction == MoveDirection.DOWN)
      end.y -= Movement;
 
    tween = TweenPosition.Begin(gameObject, Duration, end);
      tween.from = fromPos;
    tween.method = Method;
    tween.style = UITweener.Style.PingPong;
  }

  public void stopMotion()
  {
    if (tween != null)
      tween.enabled = false;
  }
}

/*
 * Moves an object around an ellipse centered at (OriginalX, OriginalY) with radii Width and
 * Height, advancing angle each frame so one lap takes Duration / RotationScale seconds. It can
 * also turn the object to follow the path, and ExecuteInEditMode lets it run in the editor. With
 * IsLoop off, it disables itself after Duration seconds and raises OnFinished.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OvalTween : MonoBehaviour {
  public float OriginalX = 0f;
  public float OriginalY = 0f;
  public int Width = 0;
  public int Height = 0;
  public float Duration = 5;
  public bool IsLoop = true;
  public bool IsRotateContent = true;
  public bool InverseRotation = false;
  public float RotationScale = 1f;

  public OvalTweenState Type = OvalTweenState.CW;
  public float angle;
  private float timeOffset = 0f;
  private Transform selfTransform;

  public event System.Action OnFinished;

  void Awake()
  {
    selfTransform = GetComponent<Transform>();
  }

  void Update()
  {
    if (!enabled) {
      return;
    }
    UpdateAngle();
  }

  public void UpdateRightNow()
  {
    if (selfTransform != null) {
      UpdateAngle();
    }
  }

  private void UpdateAngle()
  {
    // Position is left untouched when both radii are zero, so the object can turn without moving.
    if (Width != 0 || Height != 0) {
      var pos = selfTransform.localPosition;
      var delta = angle * Mathf.Deg2Rad;
      pos.y = this.OriginalY + (Mathf.Sin(delta) * this.Height);
      pos.x = this.OriginalX + (Mathf.Cos(delta) * this.Width);
      selfTransform.localPosition = pos;
    }

    if (IsRotateContent) {
      var localEulerAngle = selfTransform.localEulerAngles;
      // Subtracting 90 degrees means a z rotation of 0 corresponds to angle 90; InverseRotation
      // flips the result by half a turn.
      localEulerAngle.z = angle - 90f;
      if (InverseRotation) {
        localEulerAngle.z += 180f;
      } 
      selfTransform.localEulerAngles = localEulerAngle;
    }

    // Duration 5 and RotationScale 1 give 72 degrees per second; CW negates the step, and % keeps
    // angle within (-360, 360).
    var dA = (360f / this.Duration) * RotationScale * Time.deltaTime;
    if (this.Type == OvalTweenState.CW) 
      dA = -dA;
    angle = (angle + dA) % 360;

    // Elapsed time is counted only when not looping, and it is measured in seconds, not laps.
    if (!IsLoop) {
      timeOffset += Time.deltaTime;
      if (timeOffset >= Duration) {
        enabled = false;
        if (OnFinished != null) {
          OnFinished();
        }
      }
    }
  }
}

/*
 * An asset holding one transition's duration, from and to values, delay, easing method and curve.
 */
using UnityEngine;

public class TransitionSetting : ScriptableObject
{
    public float Duration = 0.3f;
    public float FromValue = 1280f;
    public float ToValue = 0f;
    public float Delay = 0f;
    public UITweener.Method Method = UITweener.Method.Linear;
    public AnimationCurve Curve;
}

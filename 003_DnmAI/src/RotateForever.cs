/*
 * Chains a TweenRotation into endless 90-degree steps about z. Each finish shifts from and to by
 * 90 degrees in the chosen direction and replays the tween.
 */
using UnityEngine;

public class RotateForever : MonoBehaviour
{
    public TweenRotation tweenRotation;
    public bool clockwise;
    private float m_fAddAng = 90.0f;
    void Start()
    {
        if (tweenRotation == null)
            return;
        EventDelegate.Add(tweenRotation.onFinished, OnTweenFinish);
    }
    public void OnTweenFinish()
    {
        if (clockwise)
        {
            tweenRotation.from -= new Vector3(0, 0, m_fAddAng);
            tweenRotation.to -= new Vector3(0, 0, m_fAddAng);
        }
        else
        {
            tweenRotation.from += new Vector3(0, 0, m_fAddAng);
            tweenRotation.to += new Vector3(0, 0, m_fAddAng);
        }
        // C# % keeps the sign, so clockwise start values stay within (-360, 0].
        float wrap = tweenRotation.from.z - tweenRotation.from.z % 360;
        // Example, clockwise: from -270 to -360 becomes from -360 to -450. -360 % 360 is 0, so
        // wrap is -360 and the pair resets to 0 and -90.
        tweenRotation.from.z -= wrap;
        tweenRotation.to.z -= wrap;
        tweenRotation.ResetToBeginning();
        tweenRotation.Play(true);
    }
}

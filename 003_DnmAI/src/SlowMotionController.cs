/*
 * Slows game time for a set real-time span, then restores normal speed.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 慢动作控制器
/// 
/// </summary>

public class SlowMotionController : Singleton<SlowMotionController>
{
    public SlowMotionController()
    { }

    public void StartSlowMotion(float timeScale, float duration)
    {
        Time.timeScale = timeScale;
        // WaitForSeconds counts scaled time, so timeScale 0.5 and duration 2 wait 1 scaled second,
        // which is 2 real seconds.
        StartCoroutine(StopSlowMotion(duration * timeScale));
    }

    IEnumerator StopSlowMotion(float duration)
    {
        yield return new WaitForSeconds(duration);

        Time.timeScale = 1;
    }

    public void CancelSlowMotion()
    {
        StopAllCoroutines();
        Time.timeScale = 1;
    }
}

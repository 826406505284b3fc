// Stand-in for the particle effect package's scripts (FXMaker: NcEffectBehaviour, NcTimerTool):
// the shared root object for effect instances, and a game-time stopwatch.
using UnityEngine;

public class NcEffectBehaviour : MonoBehaviour
{
	private const string ROOT_NAME = "_InstanceObject";
	private static GameObject rootInstance;

	/// <summary>
	/// The object effect instances are put under, found or made on first use.
	/// </summary>
	public static GameObject GetRootInstanceEffect()
	{
		if (rootInstance == null)
		{
			rootInstance = GameObject.Find(ROOT_NAME);
			if (rootInstance == null)
			{
				rootInstance = new GameObject(ROOT_NAME);
			}
		}
		return rootInstance;
	}
}

/// <summary>
/// Counts game time (Time.time) from Start; Pause freezes the count until the next Start.
/// </summary>
public class NcTimerTool
{
	private bool enable;
	private bool paused;
	private float startTime;
	private float pauseTime;

	public void Start()
	{
		enable = true;
		paused = false;
		startTime = Time.time;
	}

	public void Pause()
	{
		if (enable && !paused)
		{
			paused = true;
			pauseTime = Time.time;
		}
	}

	public bool IsEnable()
	{
		return enable;
	}

	public float GetTime()
	{
		if (!enable)
		{
			return 0f;
		}
		return (paused ? pauseTime : Time.time) - startTime;
	}
}

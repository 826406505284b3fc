/*
 * Drives timers from Time.realtimeSinceStartup, so they keep ticking when Time.timeScale is zero.
 * CreateTimer returns a TickTimer behind ITimer and keeps it in timerList. Each Update passes the
 * real elapsed time to every timer, then drops those that are no longer running. The object
 * persists across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimerManager : MonoBehaviour {
	
	public ITimer CreateTimer(float delay, int repeatCount, float fromSeconds = 0) {
		if(timerList == null) 
			timerList = new List<TickTimer>();
		
		TickTimer temp = new TickTimer(delay, repeatCount);		
		temp.Reset(fromSeconds);
		
		timerList.Add(temp);
		return temp;
	}
	
	public bool RemoveTimer(ITimer timer) {
		TickTimer temp = timer as TickTimer;
		if(temp == null)
			return false;
		
		return timerList.Remove(temp);
	}
	
	public bool ResetTimer(ITimer timer, float fromSeconds = 0) {
		TickTimer temp = timer as TickTimer;
		if(temp == null)
			return false;
		
		temp.Reset(fromSeconds);
		
		return true;
	}
	
	public void ResetAllTimer(float fromseconds = 0) {
		if(timerList == null) {
			return;
		}
		
		foreach(TickTimer temp in timerList) {
			temp.Reset(fromseconds);
		}
	}
	
	/// <summary>
	/// Returns null rather than an empty list until the first timer is created; the returned copy
	/// can be changed without touching timerList.
	/// </summary>
	public List<ITimer> ListAllTimer() {
		if(timerList == null) {
			return null;
		}
		
		List<ITimer> temp = new List<ITimer>(timerList.Count);
		foreach(TickTimer d in timerList) {
			temp.Add(d);
		}
		
		return temp;
	}
	
	//-------------------------------------------
	#region Private Members
	

	private List<TickTimer> timerList;
	private float prevTime;
	
	
	protected virtual void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	protected virtual void Start () {
		prevTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		if(timerList != null) {
			float temptime = Time.realtimeSinceStartup;
			float deltaTime = temptime - prevTime;
			
			// The timers tick from a copy taken first, so a timer created in OnTimer first ticks
			// next frame, and one removed in OnTimer is skipped.
			List<TickTimer> ticking = new List<TickTimer>(timerList);
			foreach(TickTimer timer in ticking) {
				if(timerList.Contains(timer))
					timer.Update(deltaTime);
			}
			
			//realse the timer
			for(int i=timerList.Count-1;i>=0; i--) {
				// Finished timers are removed here, after their final OnTimer has already fired
				// this frame.
				if(timerList[i].IsRunning == false) {
					timerList.RemoveAt(i);
				}
			}
			prevTime = temptime;
		}
	}

	#endregion

	private sealed class TickTimer : ITimer {
		private float delay;
		private int repeatCount;
		
		private float currentTime;
		private int currentCount;
		
		//--------------------------------
		//ITimer interface
		
		public TickTimer(float delay, int repeatCount)
		{
			this.delay = delay;
			this.repeatCount = repeatCount;		
		}
		
		public event System.Action<ITimer> OnTimer;
		
		public float Delay {
			get {
				return this.delay;
			}
		}
		public float Remain {
			get {
				return this.delay - this.currentTime;
			}
		}
		public int RepeatCount {
			get {
				return this.repeatCount;
			}
		}
		
		public int CurrentCount {
			get {
				return this.currentCount;
			}
		}
		
		public bool IsRunning {
			get {
				// A repeatCount of 0 or less runs forever; repeatCount 3 stops after the third
				// firing, when currentCount reaches 3.
				return repeatCount <=0 || this.currentCount < this.repeatCount;
			}
		}
		
		
		public void Update(float deltaTime) {
			
			currentTime += deltaTime;
			if(currentTime >= delay) {
				// Overflow is dropped and at most one firing happens per call: delay 1 with
				// deltaTime 2.5 fires once and restarts at 0.
				currentTime = 0;
				if(repeatCount > 0) {
					currentCount ++;
				}
				
				if(OnTimer != null) {
					OnTimer(this);
				}
			}
			
		}
		
		public void Reset(float fromSeconds) {
			
			// The modulo keeps the start within one period: delay 1 with fromSeconds 2.5 starts at
			// 0.5, so the first firing comes 0.5 seconds later.
			currentTime = fromSeconds%delay;
			currentCount = 0;
		}
		
	};
}

/*
 * A singleton that persists across scene loads and relays Unity's Update and FixedUpdate to
 * handlers registered with a priority and an optional one-shot flag, passing Time.deltaTime or
 * Time.fixedDeltaTime. Each Signal is created on its first registration, so a remove call made
 * before any add does nothing.
 */
using UnityEngine;

public class TickManager : Singleton<TickManager> {
	
	/// <summary>Priorities of update handlers (higher runs first).</summary>
	public enum TickType {
		UI,
	}
	
	private Signal<float> 	fixedUpdateSignal;
	private Signal<float> 	updateSignal;
	
	
	public void AddUpdateHandler(System.Action<float> handler, int priority = 0, bool isOnce = false) {
		if(updateSignal == null) {
			updateSignal = new Signal<float>();
		}
		updateSignal.AddHandler(handler, priority, isOnce);
	}
	
	public void RemoveUpdateHandler(System.Action<float> handler) {
		if(updateSignal == null) {
			return;
		}
		updateSignal.RemoveHandler(handler);
	}
	
	public void AddFixedUpdateHandler(System.Action<float> handler, int priority = 0, bool isOnce = false) {
		if(fixedUpdateSignal == null) {
			fixedUpdateSignal = new Signal<float>();
		}
		fixedUpdateSignal.AddHandler(handler, priority, isOnce);
	}
	
	public void RemoveFixedUpdateHandler(System.Action<float> handler) {
		if(fixedUpdateSignal == null) {
			return;
		}
		fixedUpdateSignal.RemoveHandler(handler);
	}

	
	void FixedUpdate() {
		if(fixedUpdateSignal != null) {
			fixedUpdateSignal.Dispatch(Time.fixedDeltaTime);
		}
	}
	
	void Update() {
		if(updateSignal != null) {
			updateSignal.Dispatch(Time.deltaTime);	
		}
	}
	
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	
	
	
	protected override void OnDestroy()
	{
		// Disposes both signals and nulls them, so a later add would create a fresh one; then it
		// defers to the base singleton teardown.
		if(fixedUpdateSignal != null) {
			fixedUpdateSignal.Dispose();
			fixedUpdateSignal = null;
		}
		
		if(updateSignal != null) {
			updateSignal.Dispose();
			updateSignal = null;	
		}
		
		base.OnDestroy();
	}

}

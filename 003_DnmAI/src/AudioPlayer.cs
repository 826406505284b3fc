/*
 * Plays the sound named by audioName through DNMTools, on Start when autoPlay is set or whenever
 * Play is called, using Invoke when delay is positive; disabling the object cancels a pending
 * delayed play.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour {
	public string	audioName;
	public float 	delay;
	public bool 	autoPlay = true;	
	
	void Start () {
		if(autoPlay) {
			Play ();
		}
		
	}
	
	void OnDisable() {
		CancelInvoke("PlaySound");	
	}
	
	void PlaySound() {
		DNMTools.PlaySound(audioName);		
	}
	
	public void Play() {
		if(string.IsNullOrEmpty(audioName) == false) {
			if(delay > 0) {
				Invoke ("PlaySound", delay);
			} else {
				PlaySound ();				
			}
		}
	}

}

/*
 * Steps this object's ParticleSystem each frame by unscaled RealTime.deltaTime, ignoring
 * Time.timeScale.
 */
using UnityEngine;

public class ParticleIgnoreTimeScale : MonoBehaviour {
    private ParticleSystem cachedParticleSystem;
    void Start () {
        cachedParticleSystem = particleSystem;
    }

    void Update () {
        cachedParticleSystem.Simulate(RealTime.deltaTime, false, false);
    }
}

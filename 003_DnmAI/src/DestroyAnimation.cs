/*
 * Watches only the Animation and ParticleSystem on this object itself. Once every one present has
 * stopped, it invokes onEffectComplete and destroys the GameObject.
 */
using System;
using UnityEngine;

public class DestroyAnimation : MonoBehaviour
{
    private Animation selfAnimation;

    private ParticleSystem selfParticleSystem;
     
    public Action onEffectComplete;

    private void Start()
    {
        selfAnimation = this.animation;
        selfParticleSystem = this.particleSystem;
    }

    private void Update()
    {
        // With neither component present the check never runs, so this script never destroys the
        // object.
        if (selfAnimation!=null || selfParticleSystem!=null)
        {
            bool isAnimationPlaying = selfAnimation == null?false:selfAnimation.isPlaying;
            bool isParticPlaying = selfParticleSystem == null ? false : selfParticleSystem.isPlaying;
            if (!isAnimationPlaying && !isParticPlaying)
            {
                if (onEffectComplete != null)
                {
                    onEffectComplete();
                }
                Destroy(gameObject);
            }
        }
    }
}

/*
 * Destroys an effect object once every Animation and ParticleSystem on it and its children has
 * stopped. Start gathers the components once, Update polls CheckIsFinished every frame, and
 * onEffectComplete is invoked just before destruction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

 public class DestroyAllAnimations : MonoBehaviour
 {
     public Action onEffectComplete;
 
     private List<Animation> selfAnimations = new List<Animation>();
     private List<ParticleSystem> selfParticleSystems = new List<ParticleSystem>();
 
     private void Start()
     {
         if (this.animation != null)
         {
             selfAnimations.Add(this.animation);
         }
         // Components added to children after Start are not tracked.
         Animation[] animationList = gameObject.GetComponentsInChildren<Animation>();
         selfAnimations.AddRange(animationList);
 
         if (this.particleSystem != null)
         {
             selfParticleSystems.Add(this.particleSystem);
         }
         ParticleSystem[] particleSystemList = gameObject.GetComponentsInChildren<ParticleSystem>();
         selfParticleSystems.AddRange(particleSystemList);
     }
 
     private void Update()
     {
         if (CheckIsFinished())
         {
             if (onEffectComplete != null)
             {
                 onEffectComplete();
             }
             Destroy(gameObject);
         }
     }
 
     /// <summary>
     /// Returns true once nothing in either list is playing. With both lists empty it returns true
     /// at once, so the object is destroyed on its first Update.
     /// </summary>
     private bool CheckIsFinished()
     {
         for (int i = 0; i < selfAnimations.Count; i++)
         {
             Animation animation = selfAnimations[i];
             if (animation.isPlaying)
             {
                 return false;
             }
         }
 
         for (int j = 0; j < selfParticleSystems.Count; j++)
         {
             ParticleSystem system = selfParticleSystems[j];
             if (system.isPlaying)
             {
                 return false;
             }
         }
         return true;
     }
 }

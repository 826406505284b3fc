/*
 * Waits until every effect under this object has finished. Execute gathers each once-style
 * UITweener in the hierarchy, plus one TweenNull that spans the particle systems' play time, into
 * a ParallelOperation. When that operation completes, DoFinish resets state, invokes
 * onFinishCallback and, by default, destroys the GameObject. ChangeIgnoreTimeScale affects only
 * operations added after it is called, so it must come before Execute.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ParticleScaler))]
public class FXPlayEndDetector : MonoBehaviour
{
    public Action<IOperation> onFinishCallback;
    public bool IsDestroyAfterPlayEnd = true;
    public bool IsExecute
    {
        get { return isExecute; }
    }

    private ParallelOperation currentOp = null;
    /// <summary>播放粒子時必備的Tween</summary>
    private TweenNull particalTweenNull = null;
    
    private bool isExecute = false;
    private bool ignoreTimeScale = true;
    private bool setIgnoreTimeScale = false;

    void Awake()
    {
    }

    void Start()
    {
        Execute();
    }

    void Update()
    {
    }

    public void Execute()
    {
        // Repeated calls are ignored until DoFinish clears isExecute.
        if (isExecute)
            return;

        if (currentOp == null)
        {
            currentOp = new ParallelOperation();
        }

        SearchTweeners();
        // All tweens are added before the operation is executed, since the operation is built from
        // what SearchTweeners found.
        currentOp.Execute(DoFinish);
        
        isExecute = true;
        
    }

    public void Stop()
    {
        if (currentOp != null)
        {
            // Only halts the operation; isExecute and currentOp are reset only in DoFinish.
            currentOp.Stop();
        }
    }

    private void DoFinish(IOperation target)
    {
        currentOp = null;
        isExecute = false;
        if (onFinishCallback != null)
        {
            onFinishCallback(target);
        }
        // Destroys the whole GameObject unless IsDestroyAfterPlayEnd has been turned off.
        if (IsDestroyAfterPlayEnd)
        {
            NGUITools.Destroy(gameObject);
        }
    }

    private void SearchTweeners()
    {
        // Uses the default arguments, so tweeners on inactive children are not included.
        IList<UITweener> tweeners = GetComponentsInChildren<UITweener>(gameObject);// 找出component

        // 有找到
        if (tweeners.Count > 0)
        {
            for (int i = 0; i < tweeners.Count; i++)
            {
                AddTweenerToParallelOperation(tweeners[i]);
            }
        }

        SearchParticleSystemAndAddTween();         // 去Child裡面找是否有particle系統。
    }

    private void SearchParticleSystemAndAddTween()
    {
        // 用來找最快可以開始和最晚的結束的時間...
        float startDelayTime = float.MaxValue;
        float longestLifeTime = 0.0f;       // lifeTime是startDelay + startLifeTime + duration

        GetEffectParticleSystemsDelayAndLongestLifeTime(gameObject, ref startDelayTime, ref longestLifeTime);
        // Also true when every system's delay, duration and lifetime sum to zero.
        if (longestLifeTime == 0.0f)    // 找不到Particle
        {
            return;
        }

        if (particalTweenNull != null)
        {
            particalTweenNull = null;
        }
        particalTweenNull = gameObject.AddComponent<TweenNull>() as TweenNull;
        // Example: one system with delay 0.5, duration 1 and lifetime 2 ends at 3.5; another with
        // delay 1, duration 2 and lifetime 1 ends at 4. The tween then waits 0.5 and runs 3.5,
        // finishing at 4.
        particalTweenNull.delay = startDelayTime;
        particalTweenNull.duration = longestLifeTime - startDelayTime;
        // When it finishes, the TweenNull removes its own component.
        EventDelegate.Add(particalTweenNull.onFinished, DestroyTweenNullAfterPlay);
        AddTweenerToParallelOperation(particalTweenNull);

    }

    /// <summary>
    /// 要加Tween到Parallel裡，因為GameBase的TweenOperation已經Disable會把當下GameObject的所有UITweener都設定為false，
    /// 系成該Target下所有資源都可以播放完畢一個一個等。
    /// 故這裡還是得要一個個用獨立的Tween AddToParallelOperation裡
    /// </summary>
    private void AddTweenerToParallelOperation(UITweener tween)
    {
        // 移動或是設定pos等參數設定用Tweener已經不要播放。
        if (tween == null)
            return;

        // Only Once tweens are waited on, since Loop and PingPong tweens never finish; the others
        // receive only the time-scale setting.
        if (tween.style == UITweener.Style.Once)
        {
            TweenOperation oper = new TweenOperation(tween);
            if (oper == null)
                return;
            // The override applies only after ChangeIgnoreTimeScale has been called; otherwise the
            // tween keeps its own setting.
            if (setIgnoreTimeScale)
                oper.ignoreTimeScale = ignoreTimeScale;
            oper.resetWhenPlay = false;
            currentOp.Add(oper);
        }
        else
        {
            if (setIgnoreTimeScale)
                tween.ignoreTimeScale = ignoreTimeScale;
        }
    }

    public static IList<T> GetComponentsInChildren<T>(GameObject obj, bool isIncludeInActive = false, bool isIncludeDisable = false) where T : MonoBehaviour
    {
        // Includes inactive objects only when isIncludeInActive is true; both return paths yield a
        // new list holding the same components.
        T[] tweeners = obj.GetComponentsInChildren<T>(isIncludeInActive);

        if (isIncludeDisable)
            return new List<T>(tweeners);
        
        IList<T> ret = new List<T>(tweeners.Length);
        foreach (T t in tweeners)
            ret.Add(t);

        return ret;
    }

    public static void GetEffectParticleSystemsDelayAndLongestLifeTime(GameObject fromObj, ref float smallestDelayTime, ref float longestLifeTime, bool includeInactive = false)
    {
        // Both ref values are overwritten, so whatever the caller passed in is ignored.
        smallestDelayTime = float.MaxValue;
        longestLifeTime = 0.0f;

        ParticleSystem[] particalSystems = fromObj.GetComponentsInChildren<ParticleSystem>(includeInactive);

        foreach (var system in particalSystems)
        {
            if (smallestDelayTime > system.startDelay)
                smallestDelayTime = system.startDelay;
            // Each system's end time is its start delay plus duration plus start lifetime; the
            // largest one wins.
            if (longestLifeTime < (system.startDelay + system.duration + system.startLifetime))
                longestLifeTime = (system.startDelay + system.duration + system.startLifetime);
        }

        // With no particle systems the delay reads 0 rather than float.MaxValue.
        if (smallestDelayTime == float.MaxValue)
            smallestDelayTime = 0.0f;
    }

    private void DestroyTweenNullAfterPlay()
    {
        NGUITools.Destroy(particalTweenNull);
        particalTweenNull = null;
    }

    public void ChangeIgnoreTimeScale(bool bChange)
    {
        // Marks that later-added operations and tweens should take this ignoreTimeScale value.
        setIgnoreTimeScale = true;
        ignoreTimeScale = bChange;
    }
}

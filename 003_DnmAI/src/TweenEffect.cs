/*
 * Plays groups of NGUI tweeners as one effect. Each TweenSetting wraps its tweeners in
 * TweenOperation objects at Awake or in AddTweenSetting. Execute turns each setting into a single
 * operation, or into a sequence or parallel group by its Type, and chains those in a
 * SequenceOperation. When the chain ends, the callback is called, unless isLoop restarts the
 * chain. IsReverse reverses the order of the settings and plays each tween backwards from its end.
 */
using System;
using System.Collections.Generic;

public class TweenEffect : UIEffect
{
    public enum TweenType
    {
        Sequence,
        Parallel
    }

    [Serializable]
    public class TweenSetting
    {
        public TweenType Type;
        public List<TweenOperation> TweenOperations
        {
            get { return tweenOperations; }
        }
        public List<UITweener> TweenerList;

        [NonSerialized]
        private List<TweenOperation> tweenOperations;

        public void Initialize(bool ignoreLoopTween)
        {
            tweenOperations = new List<TweenOperation>();

            foreach (UITweener tween in TweenerList)
            {
                if (tween == null)
                {
                    continue;
                }

                // With ignoreLoopTween set, only Style.Once tweeners are kept; null slots in
                // TweenerList are always skipped.
                if (ignoreLoopTween)
                {
                    if(tween.style != UITweener.Style.Once)
                    {
                        continue;
                    }
                }
                tweenOperations.Add(new TweenOperation(tween));
            }
        }
    }

    private SequenceOperation currentOp;
    private Action<IOperation> callback;

    public List<TweenSetting> TweenSettings;
    public bool ignoreTimeScale;
    public bool autoPlay;
    public bool isLoop = false;
    public bool ignoreLoopTween;

    private void Awake()
    {
        if (TweenSettings == null)
        {
            return;
        }

        foreach (TweenSetting setting in TweenSettings)
        {
            // ignoreLoopTween is read here, so changing it later affects only settings added
            // through AddTweenSetting.
            setting.Initialize(ignoreLoopTween);
        }
    }

    private void Start()
    {
        // Start runs after Awake, so the operations already exist when autoplay begins.
        if (autoPlay)
        {
            Execute(null);
        }
    }

    public void AddTweenSetting(TweenSetting setting)
    {
        if (TweenSettings == null)
        {
            TweenSettings = new List<TweenSetting>();
        }

        TweenSettings.Add(setting);
        setting.Initialize(ignoreLoopTween);
    }

    public override void Execute(Action<IOperation> callback = null)
    {
        // Stopping first clears any earlier callback before the new one is stored.
        Stop();
        this.callback = callback;
        if (TweenSettings == null || TweenSettings.Count == 0)
        {
            // With nothing to play, the callback fires at once, inside Execute.
            TweenEndHandler(null);
            return;
        }

        List<IOperation> ops = new List<IOperation>(TweenSettings.Count);
        foreach (TweenSetting setting in TweenSettings)
        {
            if (setting.TweenOperations == null || setting.TweenOperations.Count == 0)
            {
                continue;
            }

            foreach (TweenOperation tweenOp in setting.TweenOperations)
            {
                // Each tween is placed where it will play from: its first state when playing
                // forward, its end state in reverse.
                if(!IsReverse)
                    tweenOp.MoveToFirst();
                else
                    tweenOp.MoveToEnd();
                tweenOp.IsReverse = IsReverse;
                tweenOp.ignoreTimeScale = ignoreTimeScale;
            }

            // A lone tween is used directly, without a wrapping group.
            if (setting.TweenOperations.Count == 1)
            {
                ops.Add(setting.TweenOperations[0]);
                continue;
            }

            if (setting.Type == TweenType.Sequence)
            {
                SequenceOperation op = new SequenceOperation();
                foreach (TweenOperation tweenOp in setting.TweenOperations)
                {
                    op.Add(tweenOp);
                }
                ops.Add(op);
            }
            else
            {
                ParallelOperation op = new ParallelOperation();
                foreach (TweenOperation tweenOp in setting.TweenOperations)
                {
                    op.Add(tweenOp);
                }
                ops.Add(op);
            }
        }

        if (ops.Count > 0)
        {
            if (IsReverse)
            {
                // Only the list of settings is reversed, so settings A then B play as B then A.
                ops.Reverse();
            }
            currentOp = new SequenceOperation();
            currentOp.AddRange(ops);
            currentOp.Execute(TweenEndHandler);
        }
        else
        {
            TweenEndHandler(null);
        }
        
    }


    public void MoveToEnd()
    {
        foreach (TweenSetting setting in TweenSettings)
        {
            if (setting.TweenOperations == null || setting.TweenOperations.Count == 0)
            {
                continue;
            }

            foreach (TweenOperation tweenOp in setting.TweenOperations)
            {
                tweenOp.MoveToEnd();
            }
        }
    }

    public void MoveToFirst()
    {
        foreach (TweenSetting setting in TweenSettings)
        {
            if (setting.TweenOperations == null || setting.TweenOperations.Count == 0)
            {
                continue;
            }

            foreach (TweenOperation tweenOp in setting.TweenOperations)
            {
                tweenOp.MoveToFirst();
            }
        }
    }

    private void TweenEndHandler(IOperation target)
    {
        // Looping reruns the same operation and never calls the callback; with nothing to play
        // there is no operation to rerun, so it finishes and calls it.
        if (isLoop && currentOp != null)
            currentOp.Execute(TweenEndHandler);
        else
        {
            currentOp = null;
            Action<IOperation> call = callback;
            callback = null;
            if (call != null)
            {
                call(this);
            }
        }

    }

    public override void Stop()
    {
        if (currentOp != null)
        {
            currentOp.Stop();
            currentOp = null;
        }
        callback = null;
    }

    public override bool IsRunning
    {
        // Reports false after Stop or after a non-looping run completes, since both clear
        // currentOp.
        get { return currentOp != null ? currentOp.IsRunning : false; }
    }

    public override void ToEnd()
    {
        if (currentOp == null)
        {
            return;
        }

        // The chain is stopped, every tween is snapped to the end state for the current direction,
        // and completion is raised by hand; with isLoop set, this restarts the chain instead.
        currentOp.Stop();
        if (IsReverse) MoveToFirst(); else MoveToEnd();
        TweenEndHandler(currentOp);
    }
}

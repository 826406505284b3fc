/*
 * Displays the progress of an ILoadableItem, passed to Show, as a percentage label and a progress
 * bar. It subscribes to the item's progress and completion events, and unsubscribes on completion
 * or when another item replaces it.
 */
using UnityEngine;

public class LoadingProgress : UIView
{
    public UILabel percetangeField;
    public UIProgressBar progressBar;
    private ILoadableItem target;

    public bool IsRunning
    {
        get
        {
            // False when nothing is being watched.
            return target != null ? !target.IsDone : false;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        ProgressHandler(0);
    }

    protected override void OnShow(object item)
    {
        Listen(item as ILoadableItem);
    }

    protected virtual void Listen(ILoadableItem item)
    {
        // A null item, or an object that is not an ILoadableItem, leaves the current target and
        // its subscriptions in place.
        if (item == null)
            return;

        Clean();

        target = item;
        if (target != null)
        {
            target.OnComplete += CompleteHandler;
            target.OnProgress += ProgressHandler;
        }

        ProgressHandler(0);
    }

    public void ProgressHandler(float progress)
    {
        // Negative values are clamped to 0; values above 1 pass through unchanged.
        if (progress < 0)
        {
            progress = 0;
        }

        // Floors the percentage, so 0.999 shows "99%" and only exactly 1 shows "100%".
        percetangeField.text = Mathf.FloorToInt(progress * 100) + "%";
        progressBar.value = progress;
    }

    void CompleteHandler()
    {
        // Completion only unsubscribes; the bar and label keep the last value reported.
        Clean();
    }

    public void Clean()
    {
        if (target == null)
            return;

        target.OnComplete -= CompleteHandler;
        target.OnProgress -= ProgressHandler;
        target = null;
    }
}

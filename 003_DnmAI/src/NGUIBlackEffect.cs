/*
 * Fades a full-screen NGUI overlay in and out for transitions. The first Execute builds the
 * overlay as a panel under the current UI camera. Each Execute then tweens that panel's alpha:
 * Show toward 1, or Hide toward 0 when IsReverse is set. FinishHandler deactivates the overlay
 * once it is fully transparent, then calls the stored callback once.
 */
using System;
using UnityEngine;

public class NGUIBlackEffect : UIEffect
{
    public float showDuration = 0.2f;

    public float hideDuration = 0.15f;

    public float showDelay;

    public float hideDelay;

    public string texturePath;

    public Vector4 textureBorder;

    public UIBasicSprite.Type textureType;

    TweenAlpha currentTween;

    Action<IOperation> callback;

    UIPanel blackImage;

    public bool IsBlack
    {
        // Any nonzero alpha counts as black, so this is also true in the middle of a fade.
        get { return blackImage != null ? blackImage.alpha != 0f : false; }
    }

    public override bool IsRunning
    {
        get { return currentTween != null && currentTween.enabled; }
    }

    public override void Execute(Action<IOperation> callback = null)
    {
        StopTween();


        this.callback = callback;
        if (blackImage == null)
        {
            Rect rect = UIManager.Instance.ScreenRect;
            GameObject go = NGUITools.AddChild(UIManager.Instance.CurrentCamera.gameObject);
            go.name = "_BlackEffectImage";
            blackImage = go.AddComponent<UIPanel>();
            blackImage.depth = UIManager.Instance.BlockerDepth;

            UITexture image = NGUITools.AddChild<UITexture>(go);

            Texture2D tex = null;
            if (!string.IsNullOrEmpty(texturePath))
            {
                tex = Resources.Load<Texture2D>(texturePath);
            }
            if (tex == null)
            {
                tex = UIManager.BlackTexture;
            }
            image.mainTexture = tex;
            image.alpha = 1;
            // The texture extends past the screen rect by 100 pixels in width and height, for
            // example 1380x820 for a 1280x720 rect.
            image.width = (int)rect.width + 100;
            image.height = (int)rect.height + 100;
            image.type = textureType;
            image.border = textureBorder;

            BoxCollider collider = go.AddComponent<BoxCollider>();
            // The collider matches the screen size, so touches on the screen land on the overlay
            // while it is active.
            collider.size = new Vector3(rect.width, rect.height, 0);

            Vector3 pos = go.transform.localPosition;
            pos.z = UIManager.Instance.PopupZ;
            go.transform.localPosition = pos;

            blackImage.renderQueue = UIPanel.RenderQueue.StartAt;
            // An explicit render queue starting at 9000 makes the overlay draw after panels that
            // use lower queues.
            blackImage.startingRenderQueue = 9000;
        }
        // The overlay is reactivated on every Execute because FinishHandler or Stop may have
        // deactivated it.
        NGUITools.SetActive(blackImage.gameObject, true);

        if (IsReverse)
        {
            Hide(false);
        }
        else
        {
            Show();
        }
    }

    private void Show()
    {
        currentTween = TweenAlpha.Begin(blackImage.gameObject, showDuration, 1.0f);
        // Starting from the panel's current alpha lets an interrupted fade turn around smoothly.
        currentTween.from = blackImage.alpha;
        currentTween.delay = showDelay;
        currentTween.method = UITweener.Method.EaseOut;
        currentTween.Sample(0f, false);
        EventDelegate.Add(currentTween.onFinished, FinishHandler, true);
    }

    private void Hide(bool isImmediately = false)
    {
        currentTween = TweenAlpha.Begin(blackImage.gameObject, hideDuration, 0f);
        currentTween.from = blackImage.alpha;
        currentTween.delay = hideDelay;
        currentTween.method = UITweener.Method.EaseIn;
        currentTween.Sample(0f, false);
        EventDelegate.Add(currentTween.onFinished, FinishHandler, true);
    }

    private void FinishHandler()
    {
        Action<IOperation> call = callback;
        // Only a fade that ends at alpha 0 deactivates the overlay; after a show it stays active
        // at full alpha.
        if (blackImage.alpha == 0)
        {
            NGUITools.SetActive(blackImage.gameObject, false);
        }
        // The callback is cleared before the call, so a callback that runs Execute again keeps its
        // new callback.
        callback = null;
        if (call != null)
        {
            call(this);
        }
    }

    public override void Stop()
    {
        StopTween();
        NGUITools.SetActive(blackImage.gameObject, false);

        callback = null;
    }

    private void StopTween()
    {
        if (currentTween == null)
        {
            return;
        }
        EventDelegate.Remove(currentTween.onFinished, FinishHandler);
        currentTween.enabled = false;
        currentTween = null;
    }

    private void ForceComplete()
    {
        if (currentTween != null && currentTween.enabled)
        {
            currentTween.Sample(1f, true);
            currentTween = null;
        }
    }

    public override void ToEnd()
    {
        if (currentTween == null)
        {
            return;
        }

        currentTween.Sample(1f, false);
        currentTween.enabled = false;
        EventDelegate.Remove(currentTween.onFinished, FinishHandler);
        FinishHandler();
    }

}

/*
 * Shows queued textures as a slideshow behind a full-screen black cover. For each image, the cover
 * fades out over duration, the image holds for delay seconds, and the cover fades back in before
 * Next moves on. When the list is exhausted the run ends and FinishEvent fires. Both a finished
 * run and Stop empty the list, so images must be added again before the next Play.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ImagePlayer : MonoBehaviour
{
    public event Action FinishEvent;

    public float delay = 3;

    public float duration = 1;

    private List<ImageInfo> imageList = new List<ImageInfo>();

    private UITexture image;

    private UITexture blackImage;

    private bool isPlaying;

    public bool IsPlaying
    {
        get
        {
            return isPlaying;
        }
    }

    private int imageIndex;

    private UITweener tweener;

    private void Awake()
    {
        blackImage = NGUITools.AddChild(gameObject).AddComponent<UITexture>();
        image = NGUITools.AddChild(gameObject).AddComponent<UITexture>();

        blackImage.mainTexture = UIManager.BlackTexture;
        // Stretches the black cover over the whole screen on both axes.
        UIStretch st = blackImage.gameObject.AddComponent<UIStretch>();
        st.style = UIStretch.Style.Both;

        image.pivot = UIWidget.Pivot.Center;

        // The black cover draws above the image, so fading its alpha reveals or hides the image
        // underneath.
        blackImage.depth = 1;
        image.depth = 0;
    }

    public void AddImage(Texture2D tex, int width, int height)
    {
        imageList.Add(new ImageInfo() { tex = tex, width = width, height = height });
    }

    public void AddImage(Texture2D tex)
    {
        // Pixel-perfect entries take the texture's own size; the other overload uses the given
        // width and height.
        imageList.Add(new ImageInfo() { tex = tex, isMakePixelPerfect = true });
    }

    public void Play()
    {
        if (isPlaying)
        {
            // Stop empties the list, so it is saved and restored here to replay the same images
            // from the start.
            var list = imageList;
            Stop();
            imageList = list;
        }

        isPlaying = true;

        // Set to -1 because Next increments first, which makes the first image shown index 0.
        imageIndex = -1;
        Next();
    }

    public void Stop()
    {
        isPlaying = false;
        if (tweener != null)
        {
            tweener.enabled = false;
            tweener.RemoveOnFinished();
        }
        Clean();
    }

    private void Clean()
    {
        // The list is replaced with a new empty one here, so the images from a finished or stopped run are gone.
        imageList = new List<ImageInfo>();

        image.mainTexture = null;
    }

    private void Next()
    {
        imageIndex++;
        
        // End of the list: the tween is stopped and the list cleared before FinishEvent fires, so
        // a listener may add images and call Play again.
        if (imageList == null || imageIndex >= imageList.Count)
        {
            if (tweener != null)
            {
                tweener.enabled = false;
                tweener.RemoveOnFinished();
            }

            isPlaying = false;
            Clean();

            if (FinishEvent != null)
            {
                FinishEvent();
            }
            return;
        }

        if (tweener != null)
        {
            // Removes the previous tween's finish handler so it cannot fire a second time for this
            // image.
            tweener.RemoveOnFinished();
        }

        var imageInfo = imageList[imageIndex];
        var tex = imageInfo.tex;
        // An entry with a null texture is skipped by moving straight on to the next index.
        if (tex != null)
        {
            image.mainTexture = tex;
            if (imageInfo.isMakePixelPerfect)
            {
                image.MakePixelPerfect();
            }
            else
            {
                image.width = imageInfo.width;
                image.height = imageInfo.height;
            }

            TweenAlpha fadeIn = TweenAlpha.Begin(blackImage.gameObject, duration, 0);
            fadeIn.from = 1;
            fadeIn.delay = 0;
            fadeIn.method = UITweener.Method.EaseIn;
            tweener = fadeIn;
            // Sampling at 0 applies the starting alpha at once, so the cover is fully opaque
            // before the first frame.
            tweener.Sample(0, false);
            EventDelegate.Set(tweener.onFinished, FadeInHandler);
        }
        else
        {
            Next();
        }
    }

    private void FadeInHandler()
    {
        if (tweener != null)
            tweener.RemoveOnFinished();

        TweenAlpha fadeOut = TweenAlpha.Begin(blackImage.gameObject, duration, 1);
        fadeOut.from = 0;
        // With the defaults, each image takes about 1 s to fade in, holds for 3 s and takes 1 s to
        // fade out, about 5 s in all.
        fadeOut.delay = delay;
        fadeOut.method = UITweener.Method.EaseOut;
        tweener = fadeOut;
        tweener.Sample(0, false);
        // Next runs only after the cover is fully black again, so image swaps are never visible.
        EventDelegate.Set(tweener.onFinished, Next);
    }

    private class ImageInfo
    {
        public Texture2D tex;

        public int width;

        public int height;

        public bool isMakePixelPerfect;
    }
}

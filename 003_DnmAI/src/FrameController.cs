/*
 * Animates a UISprite by switching it among atlas sprites whose names hold Prefix followed by a
 * frame number. Start builds the ordered frame list from the atlas and shows the first frame.
 * Setting CurrentFrame, which counts from 1, changes the sprite name and resizes the sprite
 * pixel-perfect.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class FrameController : MonoBehaviour
{
    public int TotalFrames
    {
        get
        {
            return frameList != null ? frameList.Count : 0;
        }
    }

    public int CurrentFrame
    {
        get
        {
            return currentIndex + 1;
        }
        set
        {
            // The setter converts to the 0-based index, so CurrentFrame = 3 selects frameList[2].
            // Values outside 1..TotalFrames are ignored, so with no matching sprites nothing is
            // shown.
            value--;
            if (currentIndex == value)
            {
                return;
            }
            if (value >= 0 && value < TotalFrames)
            {
                currentIndex = value;
                UpdateFrame();
            }
        }
    }

    public string Prefix;

    public int StartFrame = 0;
    public int EndFrame = int.MaxValue;

    private UISprite sprite;
    
    private int currentIndex = -1;

    private List<string> frameList;

    private void Start()
    {
        sprite = GetComponent<UISprite>();
        frameList = CreateFrameList();
        CurrentFrame = 1;
    }

    private void UpdateFrame()
    {
        sprite.spriteName = frameList[currentIndex];
        sprite.MakePixelPerfect();
    }

    private List<string> CreateFrameList()
    {
        List<string> result = new List<string>();

        if (sprite != null && sprite.atlas != null && !string.IsNullOrEmpty(Prefix))
        {
            foreach (UISpriteData data in sprite.atlas.spriteList)
            {
                // The prefix may sit anywhere in the name: with Prefix "run_", the name
                // "hero_run_12" gives frame 12, which is kept only if it lies within
                // StartFrame..EndFrame inclusive.
                int pos = data.name.IndexOf(Prefix);
                if (pos != -1)
                {
                    // Names whose text after the prefix is not an integer are skipped.
                    int frame;

                    if (int.TryParse(data.name.Substring(pos + Prefix.Length), out frame) && frame >= StartFrame && frame <= EndFrame)
                    {
                        result.Add(data.name);
                    }
                }
            }
            // The sort is by frame number, so unpadded numbers order as 1, 2, 10.
            result.Sort((a, b) => ParseFrame(a).CompareTo(ParseFrame(b)));
        }

        return result;
    }

    private int ParseFrame(string name)
    {
        return int.Parse(name.Substring(name.IndexOf(Prefix) + Prefix.Length));
    }
}

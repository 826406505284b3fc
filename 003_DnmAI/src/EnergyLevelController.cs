/*
 * Shows a level number and a highlight image that fades in when IsHighline turns true and is cut
 * off when it turns false.
 */
using UnityEngine;

/// <summary>
/// 同步率控制脚悿
/// </summary>
public class EnergyLevelController : MonoBehaviour
{
    public UILabel label;
    public UIWidget highlineImage;
    private bool isHighline;

    private TweenAlpha tweener;

    public void Show(int level)
    {
        label.text = level.ToString();
    }

    public bool IsHighline
    {
        get
        {
            return isHighline;
        }
        set
        {
            // Assigning the current value does nothing, so a running fade is not restarted.
            if (value == isHighline)
            {
                return;
            }
            isHighline = value;
            if (isHighline)
            {
                highlineImage.enabled = true;
                // Fades from alpha 0 to 1 over one second; when it ends, TweenEndHandler syncs the
                // image with the flag and drops the tween.
                tweener = TweenAlpha.Begin(highlineImage.cachedGameObject, 1f, 1f);
                tweener.from = 0f;
                EventDelegate.Set(tweener.onFinished, TweenEndHandler);
            }
            else
            {
                if (tweener != null)
                {
                    tweener.enabled = false;
                }
                highlineImage.enabled = false;
            }
        }
    }

    void TweenEndHandler()
    {
        highlineImage.enabled = isHighline;
        tweener = null;
    }
}

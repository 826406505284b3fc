/*
 * Tints a group of NGUI widgets and restores their original colours. UpdateContent records the
 * colour of the widget on each direct child. For a child that has its own ColorController, it
 * keeps that controller instead of the widget. ChangeColor and ResetColor then apply to the
 * recorded widgets and recurse into those sub-controllers.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorController : MonoBehaviour
{
    public bool IsIgnoreText = true;
    private List<ColorData> colorList;
    private List<ColorController> subControllerList;

    private class ColorData
    {
        public UIWidget Target;
        public Color DefaultColor;
    }

    private void Awake()
    {
        UpdateContent();
    }

    private void OnDestroy()
    {
        colorList = null;
        subControllerList = null;
    }


    public void UpdateContent()
    {
        // The previously recorded colours are restored first, so a rescan after ChangeColor
        // records the true defaults rather than the tint; on the first call from Awake both lists
        // are still null.
        ResetColor();

        colorList = new List<ColorData>();

        subControllerList = new List<ColorController>();

        Transform transform = gameObject.GetComponent<Transform>();
        for (int i = 0, count = transform.childCount; i < count; i++)
        {
            Transform child = transform.GetChild(i);
            ColorController subController = child.GetComponent<ColorController>();
            if (subController != null)
            {
                subControllerList.Add(subController);
                continue;
            }

            UIWidget target = child.GetComponent<UIWidget>();
            if (target != null)
            {
                // With IsIgnoreText set, labels keep their own colour when the group is tinted.
                if (IsIgnoreText && target is UILabel)
                {
                    continue;
                }
                ColorData data = new ColorData();
                data.Target = target;
                data.DefaultColor = target.color;
                colorList.Add(data);
            }
        }
    }

    public void ChangeColor(Color color)
    {
        foreach (ColorData data in colorList)
        {
            data.Target.color = color;
        }

        foreach (ColorController controller in subControllerList)
        {
            controller.ChangeColor(color);
        }
    }

    public void ResetColor()
    {
        if (colorList != null)
        {
            foreach (ColorData data in colorList)
            {
                data.Target.color = data.DefaultColor;
            }
        }

        if (subControllerList != null)
        {
            foreach (ColorController controller in subControllerList)
            {
                controller.ResetColor();
            }
        }
    }
}

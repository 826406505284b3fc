/*
 * Shows a number as a sprite named prefix plus from + number - 1, passed through numberFormat when
 * one is set. Example: from 1 and Number 3 give index 3, which format {0:00} turns into 03. Awake
 * caches the sprite and sets Number to from. The sprite is disabled when its name is empty or not
 * valid.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class NumberController : MonoBehaviour
{
    public string prefix;
    public int from;
    public string numberFormat;

    private UISprite sprite;
    /// <summary>
    /// -1 makes the first assignment in Awake take effect unless from is also -1.
    /// </summary>
    private int number = -1;

    public int Number
    {
        get
        {
            return number;
        }
        set
        {
            if (number == value)
            {
                return;
            }
            number = value;
            if (!string.IsNullOrEmpty(numberFormat))
            {
                sprite.spriteName = prefix + string.Format(numberFormat, from + number - 1);
            }
            else
            {
                sprite.spriteName = prefix + (from + number - 1);
            }
            this.sprite.enabled = !string.IsNullOrEmpty(sprite.spriteName) && sprite.isValid;
        }
    }

    void Awake()
    {
        sprite = GetComponent<UISprite>();
        Number = from;
    }

}

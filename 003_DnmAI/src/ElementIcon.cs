/*
 * Shows one element icon. Setting Type picks a sprite named prefixName plus a number when Type
 * equals a single flag 1 << i for i from 0 to 5. The sprite is hidden for 0, negative values,
 * combined flags or any other value. The sprite is fetched in Awake, so Type must not be set
 * before then.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(UISprite))]
public class ElementIcon: MonoBehaviour
{
    public string prefixName = "ICON_PROPERTY_";
    private string mixSpriteName = "ICON_PROPERTY_1";

    private int type;
    private UISprite sprite;

    public int Type { get { return type; } set { type = value; UpdaetIcon(); } }

    void Awake()
    {
        sprite = GetComponent<UISprite>();
    }

    private void UpdaetIcon()
    {
        if (type <= 0)
        {
            sprite.enabled = false;
        }
        else
        {
            string name = null;
            List<int> list = new List<int>();

            int tempElementID = type;

            for (int i = 0; i < 6; ++i)
            {
                // Flag i maps to suffix i + 1, so Type 4 (1 << 2) gives prefixName + 3.
                int tempFlag = 1 << i;
                if (tempElementID == tempFlag)
                {
                    list.Add(i + 1);
                }
            }

            if (list.Count > 1)
            {
                name = mixSpriteName;
            }
            else if (list.Count == 1)
            {
                name = prefixName + list[0];
            }

            if (name != null)
            {
                sprite.spriteName = name;
                sprite.MakePixelPerfect();
                // The sprite stays hidden when the atlas has no sprite of that name.
                sprite.enabled = sprite.isValid;
            }
            else
            {
                sprite.enabled = false;
            }
        }
    }
}

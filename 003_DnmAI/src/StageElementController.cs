/*
 * Shows a stage's element flags as up to three ElementIcons: each icon gets one set flag, lowest
 * bit first, and unused icons get 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageElementController: MonoBehaviour
{
    private static readonly int MAX_ICON_NUM = 3;

    private int elementValue;

    /// <summary>
    /// Assigning the current value returns without redrawing the icons.
    /// </summary>
    public int ElementValue { get { return elementValue; } set { if (elementValue == value) return; elementValue = value; UpdateIcons(); } }

    public ElementIcon icon1;
    public ElementIcon icon2;
    public ElementIcon icon3;

    private void UpdateIcons()
    {
        if (elementValue == 0)
        {
            icon1.Type = 0;
            icon2.Type = 0;
            icon3.Type = 0;
        }
        else
        {
            // For 45 (flags 1, 4, 8, 32) the icons get 1, 4 and 8; only bits 0 to 5 are read.
            List<int> list = new List<int>(MAX_ICON_NUM);

            //捨棄前三個之後的屬性圖標
            for (int i = 0; i < 6; ++i)
            {
                int tempFlag = 1 << i;
                if ((elementValue & tempFlag) != 0)
                {
                    list.Add(tempFlag);

                    if (list.Count >= MAX_ICON_NUM) break;
                }
            }

            // Fewer than three flags are padded with 0, which hides those icons.
            while (list.Count < MAX_ICON_NUM)
            {
                list.Add(0);
            }

            icon1.Type = list[0];
            icon2.Type = list[1];
            icon3.Type = list[2];
        }
    }
}

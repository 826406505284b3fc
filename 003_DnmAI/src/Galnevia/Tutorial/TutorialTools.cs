/*
 * Computes a tooltip position in the tooltip parent's space. It puts the tooltip on the side of
 * the target with the most room to the edge of TutorialManager's ScreenRect, then clamps it inside
 * that rect.
 */
using UnityEngine;
using Galnevia.Tutorial;

namespace Galnevia.Tutorial
{
    public class TutorialTools
    {
        public static Vector3 CalculateTipPosition(Transform toolTip, Transform target, int gap)
        {
            // Returns Vector3.zero when the tooltip has no parent or either transform is null.
            if (toolTip == null || toolTip.parent == null || target == null)
            {
                return Vector3.zero;
            }

            Rect screen = TutorialManager.Instance.ScreenRect;
            Bounds toolTipBounds = NGUIMath.CalculateRelativeWidgetBounds(toolTip);
            Bounds targetbounds = NGUIMath.CalculateRelativeWidgetBounds(target);

            Vector3 targetPosition = toolTip.parent.InverseTransformPoint(target.position);
            Vector3 center = targetbounds.center + targetPosition;//target中心點

            float rightOffset = Mathf.Abs(screen.max.x - (targetPosition.x + targetbounds.max.x));//target右方與螢幕的間隔
            float leftOffset = Mathf.Abs(screen.min.x - (targetPosition.x + targetbounds.min.x));//target左方與螢幕的間隔
            float topOffset = Mathf.Abs(screen.max.y - (targetPosition.y + targetbounds.max.y));//target上方與螢幕的間隔
            float bottomOffset = Mathf.Abs(screen.min.y - (targetPosition.y + targetbounds.min.y));//target下方與螢幕的間隔

            float halfToolTipWidth = toolTipBounds.size.x * 0.5f;
            float halfToolTipHeight = toolTipBounds.size.y * 0.5f;

            // A side wins only if its distance is strictly larger than the other three, and ties
            // fall to the last branch, below the target. Example: screen ±640×±360, target at
            // (400,0) with bounds ±50, tip 200 wide, gap 10. The distances are right 190, left
            // 990, top 310 and bottom 310, so left wins and x = 400-50-100-10 = 240.
            if (rightOffset > leftOffset && rightOffset > topOffset && rightOffset > bottomOffset)
            {
                center.x = targetPosition.x + targetbounds.max.x + halfToolTipWidth + gap;
            }
            else if (leftOffset > rightOffset && leftOffset > topOffset && leftOffset > bottomOffset)
            {
                center.x = targetPosition.x + targetbounds.min.x - halfToolTipWidth - gap;
            }
            else if (topOffset > leftOffset && topOffset > rightOffset && topOffset > bottomOffset)
            {
                center.y = targetPosition.y + targetbounds.max.y + halfToolTipHeight + gap;
            }
            else
            {
                center.y = targetPosition.y + targetbounds.min.y - halfToolTipHeight - gap;
            }

            center.x = Mathf.Max(screen.xMin + halfToolTipWidth, center.x);
            center.x = Mathf.Min(screen.xMax - halfToolTipWidth, center.x);
            center.y = Mathf.Max(screen.yMin + halfToolTipHeight, center.y);
            center.y = Mathf.Min(screen.yMax - halfToolTipHeight, center.y);
            // Adding the bounds centre corrects for a tooltip pivot that is not at its centre.
            center += toolTipBounds.center;
            center.z = 0;
            return center;
        }
    }
}

/*
 * Places the child UICarouselContent items evenly on an ellipse centred at OriginalPoint, with
 * radii Width and Height, turned by Angle. UpdateAngle positions, rotates and scales each item by
 * its angular distance from StartAngle, and raises the nearest item's depth. Dragging adds the
 * pointer's change of angle around the centre. On release a slot is chosen, and Update springs
 * Angle toward it.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UICarouselController : MonoBehaviour
{
    public bool IsRotateContent = true;

    public Vector2 OriginalPoint;
    public int Height;
    public int Width;
    public bool InverseRotation;

    public float StartAngle;
    public float RotateFactor = 1f / 1000f;
    public float TweenThreshold = 1f / 1000f;
    public float ScaleFactor;
    public float PreviewAngle;

    public int ShowItemCount = 1;
    public float ShowAreaAngle = 180f;
    public bool EnableShowItemArea = false;

    private float perAngleScale_showArea;
    private float perAngleScale_nonShowArea;

    private float angle;
    public float Angle
    {
        get
        {
            return angle;
        }
        set
        {
            if (angle == value)
            {
                return;
            }
            angle = value;
            UpdateAngle();
        }
    }
    private List<UICarouselContent> contents;
    private float perAngle;

    private bool useTween;
    private float toAngle;
    private float timeLeft;

    private Vector3 pressPoint;
    private float pressTime;
    private float pressAngle;

    private void Awake()
    {
        UpdateContents();
        UpdateAngle();
    }

    private void Update()
    {
        if (useTween)
        {
            // SpringLerp with strength 8 gives the step fraction for this frame, and LerpAngle
            // moves the shorter way round; within TweenThreshold degrees the angle snaps exactly.
            Angle = Mathf.LerpAngle(Angle, toAngle, NGUIMath.SpringLerp(8f, RealTime.deltaTime));
            if (Mathf.Abs(Mathf.DeltaAngle(Angle, toAngle)) <= TweenThreshold)
            {
                Angle = toAngle;
                useTween = false;
            }
        }

        if (!Application.isPlaying)
        {
            // In edit mode the list is rebuilt and redrawn every frame at PreviewAngle;
            // UpdateAngle is called directly because the Angle setter skips an unchanged value.
            Angle = PreviewAngle;
            UpdateContents();
            UpdateAngle();
        }
    }

    private void UpdateContents()
    {
        contents = new List<UICarouselContent>();

        Transform transform = base.transform;
        for (int i = 0, count = transform.childCount; i < count; i++)
        {
            UICarouselContent content = transform.GetChild(i).GetComponent<UICarouselContent>();
            if (content != null)
            {
                contents.Add(content);
            }
        }

        contents.Sort(delegate(UICarouselContent x, UICarouselContent y)
                        {
                            return x.name.CompareTo(y.name);
                        });
        perAngle = 360f / contents.Count;

        if (EnableShowItemArea)
        {
            if (ShowItemCount < 0)
            {
                ShowItemCount = 0;
            }
            else if (ShowItemCount >= contents.Count)
            {
                ShowItemCount = contents.Count;
            }
            // For example, 6 items (60 degrees each) with ShowItemCount 3 and ShowAreaAngle 90
            // give 30 degrees per shown item, scale 0.5, and 270 / 3 = 90 degrees per other item,
            // scale 1.5.
            float area = ShowAreaAngle / ShowItemCount;
            perAngleScale_showArea = area / perAngle;

            if (contents.Count != ShowItemCount)
            {
                float nonArea = (360 - ShowAreaAngle) / (contents.Count - ShowItemCount);
                perAngleScale_nonShowArea = nonArea / perAngle;
            }
        }
    }


    /// <summary>
    /// Returns the signed difference A minus B, in (-180, 180]. A = 350 and B = 10 gives 340,
    /// reduced to -20; A = 10 and B = 350 gives -340, raised to 20.
    /// </summary>
    private float MathSubAngle(float angleA, float angleB)
    {
        if (angleA >= 360f || angleA <= -360f)
        {
            angleA %= 360f;
        }
        if (angleB >= 360f || angleB <= -360f)
        {
            angleB %= 360f;
        }

        float del = (angleA - angleB) % 360f;
        if (del < 0f)
        {
            if (360f + del <= 180f)
            {
                del += 360f;
            }
        }
        else
        {
            if (del > 180f)
            {
                del -= 360f;
            }
        }
        return del;
    }

    private float SwitchToShowAreaAngle(float orgAngle)
    {
        if (!EnableShowItemArea)
        {
            return orgAngle;
        }

        float half = ShowAreaAngle * 0.5f;
        float area = StartAngle;
        // Items near StartAngle are spaced by the show-area factor. With the example above and
        // StartAngle 90, raw 150 gives a difference of 60 × 0.5 = 30, within half of 45, so the
        // result is 120.
        float diff = MathSubAngle(orgAngle, area);
        diff *= perAngleScale_showArea;

        if (ShowItemCount >= contents.Count)
        {
            return area + diff;
        }

        if (diff >= 0 && diff <= half)
        {
            return area + diff;
        }
        if (diff <= 0 && diff >= -half)
        {
            return area + diff;
        }

        // Items outside the show area are measured from the point opposite StartAngle and spaced
        // by the outside factor: raw 210 gives 270 + (-60 × 1.5) = 180.
        area = (StartAngle + 180f) % 360f;
        diff = MathSubAngle(orgAngle, area);
        diff *= perAngleScale_nonShowArea;
        return area + diff;
    }

    private void UpdateAngle()
    {
        if (contents == null || contents.Count == 0)
        {
            return;
        }

        int maxLayer = -1;
        UICarouselContent topContent = null;
        for (int i = 0, count = contents.Count; i < count; i++)
        {
            UICarouselContent content = contents[i];
            Transform ct = content.CachedTransform;

            Vector3 pos = ct.localPosition;

            // Item i sits i slots past StartAngle, plus the rotation. With 4 items, StartAngle 90
            // and Angle 0, the items lie at 90, 180, 270 and 360 degrees.
            float ang = Angle % 360f + StartAngle + i * perAngle;
            if (EnableShowItemArea)
            {
                ang = SwitchToShowAreaAngle(ang);
            }

            float rot = ang * Mathf.Deg2Rad;
            pos.y = OriginalPoint.y + Mathf.Sin(rot) * Height;
            pos.x = OriginalPoint.x + Mathf.Cos(rot) * Width;
            ct.localPosition = pos;

            float delAngle = MathSubAngle(ang, StartAngle);
            if (IsRotateContent)
            {
                Vector3 rote = ct.localEulerAngles;
                // An item at StartAngle gets a z rotation of StartAngle minus 90; RotateFactor
                // adds a tilt that grows with the item's distance from StartAngle.
                rote.z = ang - (90f + delAngle * RotateFactor);

                if (InverseRotation)
                {
                    rote.z += 180f;
                }
                ct.localEulerAngles = rote;
            }

            if (ScaleFactor != 0)
            {
                // Items shrink linearly with distance from StartAngle, down to a floor of 0.01:
                // ScaleFactor 0.005 at 90 degrees gives a scale of 0.55.
                float scale = 1f - Mathf.Abs(delAngle) * ScaleFactor;
                if (scale < 0.01f)
                {
                    scale = 0.01f;
                }
                Vector3 scl = ct.localScale;
                scl.x = scl.y = scale;
                ct.localScale = scl;
            }

            content.SetDepth(0);
            // The item nearest StartAngle gets depth 1 and every other item depth 0; on a tie, the
            // earlier item wins.
            int layer = (int)(180f - Mathf.Abs(MathSubAngle(ang, StartAngle)));
            if (layer > maxLayer)
            {
                maxLayer = layer;
                topContent = content;
            }
        }

        if (topContent != null)
        {
            topContent.SetDepth(1);
        }
    }

    private void OnPress(bool isPressed)
    {
        if (!this.enabled)
        {
            return;
        }

        if (isPressed)
        {
            // A press records the pointer position relative to the centre, the time and the
            // current angle, and stops any snap in progress.
            pressPoint = UIHelper.ScreenToWorld(UIHelper.TouchPosition, transform) - new Vector3(OriginalPoint.x, OriginalPoint.y, 0f);
            pressTime = Time.realtimeSinceStartup;
            pressAngle = Angle;
            useTween = false;
        }
        else
        {
            float limitAngle = Angle;
            float angle = Angle - pressAngle;
            angle %= perAngle;
            float absAngle = Mathf.Abs(angle);
            // Past whole slots, the leftover angle decides: a release within one second of the
            // press after more than 1 degree, or a move over a third of a slot, advances one slot
            // in the drag direction; otherwise Angle rounds to the nearest slot.
            if (Time.realtimeSinceStartup - pressTime <= 1f && absAngle > 1f ||
                absAngle > perAngle / 3f)
            {
                // With 90-degree slots from angle 0, a slow drag of 40 exceeds 30, so limitAngle
                // becomes 40 - 40 + 90 = 90; a slow drag of 20 rounds back to 0.
                limitAngle -= angle;
                if (angle > 0)
                {
                    limitAngle += perAngle;
                }
                else
                {
                    limitAngle -= perAngle;
                }
            }
            toAngle = Mathf.Round(limitAngle / perAngle) * perAngle;

            useTween = true;
        }
    }
    private void OnDrag(Vector2 delta)
    {
        if (!this.enabled)
        {
            return;
        }

        Vector3 pos = UIHelper.ScreenToWorld(UIHelper.TouchPosition, transform);
        pos -= new Vector3(OriginalPoint.x, OriginalPoint.y, 0f);

        float oriAngle = Mathf.Atan2(pressPoint.y, pressPoint.x) * Mathf.Rad2Deg;
        float endAngle = Mathf.Atan2(pos.y, pos.x) * Mathf.Rad2Deg;

        // Each call adds only the angle turned since the previous pointer position, which then
        // replaces pressPoint.
        float off = endAngle - oriAngle;
        Angle += off;

        pressPoint = pos;
    }
}

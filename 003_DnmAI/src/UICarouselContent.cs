/*
 * A carousel item. It passes its drag and press events up to the nearest UICarouselController
 * among its parents, so a touch on any item turns the whole ring. SetDepth orders its icon and
 * label.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class UICarouselContent : MonoBehaviour
{
    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }
            return cachedTransform;
        }
    }

    [SerializeField]
    private UIWidget icon;

    [SerializeField]
    private UIWidget label;

    private Transform cachedTransform;
    private UICarouselController container;

    private void OnEnable()
    {
        container = NGUITools.FindInParents<UICarouselController>(CachedTransform);
    }

    private void OnDisable()
    {
        container = null;
    }

    private void OnDrag(Vector2 delta)
    {
        container.SendMessage("OnDrag", delta);
    }

    private void OnPress(bool isPressed)
    {
        container.SendMessage("OnPress", isPressed);
    }

    public void SetDepth(int depth)
    {
        icon.depth = depth;
        // The label sits one depth above the icon so the text draws over it.
        label.depth = depth + 1;
    }
}

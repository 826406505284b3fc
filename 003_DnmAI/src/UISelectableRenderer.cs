/*
 * Tints the first child UIWidget with selectedColor while selected. Otherwise, it restores the
 * color the widget had at Initialize.
 */
using UnityEngine;

public class UISelectableRenderer : AbstractItemRenderer
{
  [SerializeField]
  private Color selectedColor;
  private UIWidget widget;
  private Color defaultColor;
  protected override void Initialize()
  {
    if (widget == null) {
      widget = GetComponentInChildren<UIWidget>();
    }
    // The default is captured once, so color changes made elsewhere are overwritten on the next
    // unselected redraw.
    defaultColor = widget.color;
    Invalidate(false);
  }

  protected override void Redraw()
  {
    if (selected) {
      widget.color = selectedColor;
    } else {
      widget.color = defaultColor;
    }
  }
}

/*
 * One tab. Clicking selects its data in the owning list, and Redraw shows View, disables the
 * button and shows SelectionMark, if present, only while selected.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class UITagButton : AbstractItemRenderer
{
  public GameObject View;
  public UISprite SelectionMark;
  private UIButton button;
  void OnClick() 
  {
    listView.SelectedItem = data;
  }

  protected override void Initialize()
  {
    button = GetComponent<UIButton>();
    Invalidate(false);
  }

  protected override void Redraw()
  {
    // SetActive is called only when the view's active state differs.
    if (selected != View.activeSelf) {
      NGUITools.SetActive(View, selected);
    }
    button.isEnabled = !selected;
    if (SelectionMark != null) {
      SelectionMark.enabled = selected;
    }
  }
}

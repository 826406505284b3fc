/*
 * Item renderer button that selects its own index in the owning list and stays disabled while
 * selected.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class UISelectableButton : AbstractItemRenderer
{
  private UIButton button;
  void OnClick() 
  {
    listView.SelectedIndex = DataIndex;
  }

  protected override void Initialize()
  {
    button = GetComponent<UIButton>();
    Invalidate(false);
  }

  protected override void Redraw()
  {
    button.isEnabled = !selected;
  }
}

/*
 * Shows a MenuData name in a list row. Clicking the row makes its data the list's selection, and
 * the selected row's button is disabled.
 */
using UnityEngine;

public class TypeItemRenderer : AbstractItemRenderer {

    public UILabel NameField;
    private UIButton button;

    private void OnClick() {
        listView.SelectedItem = data;
    }

    protected override void Initialize() {
        base.Initialize();
        button = GetComponent<UIButton>();
    }

    protected override void Redraw() {
        MenuData menuData = data as MenuData;
        if (menuData != null) {
            NameField.text = menuData.Name;
        }

        button.isEnabled = !selected;
    }
}

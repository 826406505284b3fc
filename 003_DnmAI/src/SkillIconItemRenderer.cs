/*
 * List item that shows the skill icon for a SkillItem, clears the icon for any other data, and
 * sends "OnCardIconClick" upwards with its data when clicked.
 */
using UnityEngine;

public class SkillIconItemRenderer : AbstractItemRenderer {

    public DNMIcon Icon;

    private void OnClick() {
        this.DispatchEventUpwards("OnCardIconClick", data, true);
    }

    protected override void Redraw() {
        SkillItem item = data as SkillItem;
        if (item != null) {
            Icon.UpdateValue(item.SkillID);
        }
        else {
            Icon.Clean();
        }
    }
}

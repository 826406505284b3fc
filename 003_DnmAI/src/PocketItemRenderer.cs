/*
 * Draws one pocket slot from a SKILL_DATA or a plain skill ID. A valid ID shows the info view with
 * icon, count, name, selection number and tint, or shows the select view when the slot is a remove
 * target. A long press forwards the item's data up the hierarchy as a detail request.
 */
using UnityEngine;

public class PocketItemRenderer : AbstractSelectorItemRenderer
{
    public UILabel InfoField;
    public DNMIcon itemIcon;
    public UILabel numField;
    public UIButton infoBtn;
    public GameObject selectView;
    public GameObject infoView;
    public ColorController colorController;
    public NumberController multiSelectionNumber;

    /// <summary>
    /// Dark grey at half alpha, applied when the item is blackened or disabled.
    /// </summary>
    public Color disableColor = new Color(0.25f, 0.25f, 0.25f, 0.5f);

    protected override void Awake()
    {
        base.Awake();

        NGUITools.SetActive(infoView, false);
    }

    protected override void Redraw()
    {
        int skillID = 0;
        if (data is SKILL_DATA)
        {
            skillID = ((SKILL_DATA)data).n_ID;
        }
        else if (data is int)
        {
            skillID = (int)data;
        }
        // Any other data type, or a non-positive ID, leaves skillID at 0 and hides both views.
        if (skillID > 0)
        {
            NGUITools.SetActive(infoView, !IsRemoveTarget);
            NGUITools.SetActive(selectView, IsRemoveTarget);
            // Info is refreshed only while the info view is visible.
            if (!IsRemoveTarget)
            {
                UpdateInfo(skillID);
            }
        }
        else
        {
            NGUITools.SetActive(infoView, false);
            NGUITools.SetActive(selectView, false);
        }
    }

    void UpdateInfo(int skillID)
    {
        itemIcon.UpdateValue(skillID);

        int num = ModuleBase<ItemModule>.Instance.GetMedicinalMaxNum(skillID);
        // Shows the item's maximum medicinal count; for example, 3 appears as "x3".
        numField.text = string.Format("x{0}", num);
        InfoField.text = ConstDataUtil.GetSkillName(skillID);

        // A SelectedIndex of -1 means not selected and sets the number to -1; single selection
        // always shows 1.
        if (SelectedIndex != -1)
        {
            if (AllowMultiSelect)
            {
                // Multi-select shows the selected index plus 1; an index of 0 shows 1.
                multiSelectionNumber.Number = SelectedIndex + 1;
            }
            else
            {
                multiSelectionNumber.Number = 1;
            }
        }
        else
        {
            multiSelectionNumber.Number = -1;
        }

        if (useBlack || !IsEnabled)
        {
            colorController.ChangeColor(disableColor);
        }
        else
        {
            colorController.ResetColor();
        }
    }

    void OnLongPress()
    {
        // SendMessageUpwards calls OnItemDetailInfoClick, with the slot's data, on this object and
        // its ancestors.
        SendMessageUpwards("OnItemDetailInfoClick", data);
    }
}

/*
 * Draws one VIP level entry: its number, a mark for levels above the player's current VIP level,
 * and a button that is disabled while the entry is selected. A click selects the entry and
 * dispatches its data through the owning list.
 */
using UnityEngine;

public class VIPLevelItemRenderer : AbstractItemRenderer
{
    public NumberController vipNumber;
    public UIButton imageBtn;
    public GameObject selectedMark;

    public VIPLevelItemRenderer() : base() { }

    protected override void Redraw()
    {
        VIPInfo info = data as VIPInfo;
        if (info != null)
        {
            vipNumber.Number = info.Level;
            NGUITools.SetActive(selectedMark, info.Level > ModuleBase<PlayerDataModule>.Instance.VIPLevel);
        }
        else
        {
            // -1 is passed when the payload isn't a VIPInfo.
            vipNumber.Number = -1;
            NGUITools.SetActive(selectedMark, false);
        }

        if (imageBtn != null)
        {
            imageBtn.isEnabled = !selected;
        }
    }

    void OnClick()
    {
        if (listView != null)
        {
            listView.SelectedIndex = DataIndex;
            listView.DispatchItemClick(data);
        }
    }
}

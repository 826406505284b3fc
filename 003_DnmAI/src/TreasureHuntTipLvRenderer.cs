/*
 * Draws one ten-level band, such as 30 to 39, in the treasure hunt tip's level list; a click
 * selects the band and dispatches its starting level through the owning list.
 */
using System;
using UnityEngine;
/// <summary>
/// 探宝说明级别渲染
/// </summary>
public class TreasureHuntTipLvRenderer : AbstractItemRenderer
{
    public UILabel LvField;
    int iLv;
    public TreasureHuntTipLvRenderer()
        : base()
    {

    }
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Redraw()
    {
        iLv = Convert.ToInt32(data);
        LvField.text = ConstDataUtil.GetUIText((int)DataTables.UI.CASSINITERM_DIG_82, iLv,iLv+10-1);
    }

    void OnClick()
    {
        if (listView != null)
        {
            listView.SelectedIndex = DataIndex;
            listView.DispatchItemClick(iLv);
        }
    }
}

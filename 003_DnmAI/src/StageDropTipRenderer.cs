/*
 * Draws one StageDropTipItem row. A cleared stage shows its name with the button enabled; any
 * other stage shows UI text 1206 with the button disabled. A click selects the row in its list
 * view and dispatches the cached stage ID, which StageDropTipControl.ClickStageButton receives.
 */
using UnityEngine;
using DivinaMProtocol;
using Galnevia.Common;

public class StageDropTipRenderer : AbstractItemRenderer
{
    public UILabel stageField;
    public UIButton stageButton;

    private int stageID;
	protected override void Awake()
	{
		base.Awake();
		
		EventDelegate.Add (stageButton.onClick, OnClick);
		
	}

    protected override void Initialize()
    {
        Invalidate(false);

    }

    protected override void Redraw()
    {
        StageDropTipItem item = data as StageDropTipItem;
        if (item != null)
        {
            // Cached because OnClick dispatches the ID rather than the row data.
            stageID = item.StageID;
            if (item.Clear)
            {
                stageButton.isEnabled = true;
                stageField.text = ConstDataUtil.GetStageName(stageID);
            }
            else
            {
                stageButton.isEnabled = false;
                stageField.text = ConstDataUtil.GetUIText(1206);
            }
        }
    }

	void OnClick()
	{
        // Does nothing until the renderer belongs to a list view.
        if (listView != null)
        {
            listView.SelectedIndex = DataIndex;
            listView.DispatchItemClick(stageID);
        }
	}
}

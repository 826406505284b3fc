/*
 * Tooltip that shows a string in its label, or empty text for null, then updates the background's
 * anchors for the new text.
 */
using UnityEngine;

public class MsgTipTool : TooltipBase<string>
{
    [SerializeField]
    private UILabel nameField;

	[SerializeField]
	private UISprite background;

    public override void OnShow(string info)
	{
        if (info != null)
		{
			nameField.text = info;
		}
		else
		{
            nameField.text = string.Empty;
		}

		background.UpdateAnchors( );
	}
}

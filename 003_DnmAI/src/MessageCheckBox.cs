/*
 * Shows a message box whose content comes from Show's info argument. A MessageBoxShower is drawn
 * directly: old buttons are destroyed, one prefab clone is made per ButtonParam, the button row is
 * centred and the background grown to fit. An int or Response_Result code is turned into its
 * message text and a plain string is used as is; both are wrapped in a shower with one default
 * button and passed back through Show. Each button sends CloseMessage upwards to
 * MessageBoxController before running its own callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DivinaMProtocol;

public class MessageCheckBox : UIView
{
    private const int BACKGROUND_BODDER = 30;
    public GameObject buttonPrefab;
    public UIGrid buttonContainer;
    public UISprite spriteBackGround;
    public Transform context;    
    public UILabel titleLabel;
    public UILabel bodyLabel;

    private int defaultHeight=234;

    /// <summary>
    /// Sent with SendMessageUpwards, so the handling MessageBoxController must sit on this object
    /// or an ancestor.
    /// </summary>
    private void Close(GameObject go)
    {
        SendMessageUpwards("CloseMessage");
    }

    protected override void OnShowLater()
    {

    }

    public override void Show(object info = null, Action<UIView> callback = null, bool useTransition = true)
    {
        base.Show(info, callback, useTransition);
        UIHelper.DestroyChild(buttonContainer.gameObject);
        
        MessageBoxShower _shower = info as MessageBoxShower;

        if (_shower != null)
        {
            bodyLabel.text = _shower.strMessage;
            titleLabel.text = _shower.strTitle;
            titleLabel.color = _shower.titleColor;
            
            int _buttonCount = _shower.listButton.Count;

            // With no buttons, a default button labelled by UI text 522 is added to the shower's
            // own list, so the caller's object changes too.
            if (_buttonCount == 0)
            {
                _shower.listButton.Add(new ButtonParam { buttonText = ConstDataUtil.GetUIText(522) });
                _buttonCount = 1;
            }

            // Starts from the current setting; any button without a callback makes the box
            // closeable.
            bool _isCloseable = IsCloseable;

            for (int i = 0; i < _buttonCount; i++)
            {
                var _btnOpt = _shower.listButton[i];

                GameObject _button = NGUITools.AddChild(buttonContainer.gameObject, buttonPrefab);
                Transform background = _button.transform.FindChild("Background");
                if (background != null)
                {
                    UISprite spriteBackground = background.gameObject.GetComponent<UISprite>();
                    if (spriteBackground != null)
                    { 
                        spriteBackground.spriteName = _btnOpt.ButtonSpriteName;
                    }
                }

                _button.SetActive(true);
                _button.name = _btnOpt.buttonText;
                // Close is added before the button's callback, so the close message is sent before
                // that callback runs.
                UIEventListener.Get(_button).onClick +=Close ;

                if (_btnOpt.buttonCallback != null)
                {
                    UIEventListener.Get(_button).onClick += _btnOpt.buttonCallback;
                }
                else
                {
                    _isCloseable = true;
                }

                // The button prefab must contain a UILabel, or this line throws.
                UILabel _btnText=_button.GetComponentInChildren<UILabel>();
                _btnText.text = _btnOpt.buttonText;

                Transform dia = _button.transform.FindChild("Sprite - Diamond");
                if (dia != null)
                {
                    UISprite spriteDia = dia.gameObject.GetComponent<UISprite>();
                    if (spriteDia != null)
                    {
                        spriteDia.gameObject.SetActive(_btnOpt.showDiamondSprite);
                    }
                }
                
            }

            IsCloseable = _isCloseable;
            buttonContainer.Reposition();
            int numPerLine = _buttonCount;            
            // Only one row's worth of buttons counts toward the width used for centring.
            if (numPerLine > buttonContainer.maxPerLine)
            {
                numPerLine = buttonContainer.maxPerLine;
            }

            int totalWidth = (int)buttonContainer.cellWidth * numPerLine;
            Vector3 pos=buttonContainer.transform.localPosition;
            // Centres the row on x = 0: cellWidth 200 and three buttons per row give totalWidth
            // 600 and x = -300 + 100 = -200, so the cells sit at -200, 0 and 200.
            pos.x = (totalWidth / -2) + (buttonContainer.cellWidth / 2);
            buttonContainer.transform.localPosition = pos;

            // Adds one cellHeight per row on top of defaultHeight; with maxPerLine 2 and
            // cellHeight 60, two buttons give 2 / 3 + 1 = 1 row and height 294, three give 3 / 3 +
            // 1 = 2 rows and height 354.
            spriteBackGround.height = defaultHeight + (_buttonCount / (buttonContainer.maxPerLine + 1) + 1) * (int)buttonContainer.cellHeight;

        }
        else if (info is Response_Result || info is int)
        {
            String msg =ConstDataUtil.GetMessage((int)info);
            if (string.IsNullOrEmpty(msg))
            {
                // Falls back to the Response_Result member name for the code.
                msg = Enum.GetName(typeof(Response_Result), info);
            }

            // Shown again through Show as a message with only the default button.
            Show(new MessageBoxShower(
                msg
                , new ButtonParam { buttonText = ConstDataUtil.GetUIText(522) }
            ), null, useTransition);
        }
        else if (info is string)
        {
            Show(new MessageBoxShower(
                (string)info
                , new ButtonParam { buttonText = ConstDataUtil.GetUIText(522) }
            ), null, useTransition);
        }
    }

    protected override void OnReset()
    {

    }
}

public class MessageBoxShower
{
    public string strMessage;
    public string strTitle;
    public Color titleColor = Color.black;

    public List<ButtonParam> listButton = new List<ButtonParam>();

    public object referenceItem = null;

    public MessageBoxShower(string msg, params ButtonParam[] btns)
    {        
        strMessage = msg;

        foreach (ButtonParam btn in btns)
        {
            listButton.Add(btn);
        }
    }

    public void SetTitle(string title, Color color)
    {
        strTitle = title;
        titleColor = color;
    }

}

public struct ButtonParam
{
	public enum MessageBoxButtonType
	{
		Common,
		Confirm,
		Cancel,
		Pay,
		Delete,
	}

	public string buttonText;
	public UIEventListener.VoidDelegate buttonCallback;
	public bool showDiamondSprite;
	public MessageBoxButtonType buttonType;
	public string ButtonSpriteName
	{
		get
		{
			// Picks the sprite for the button's Background child; Common and Confirm share one
			// sprite, and undefined values get the Cancel sprite.
			switch (buttonType)
			{
				case MessageBoxButtonType.Common:
					return "U_MAIN_010_BUTTON";
				case MessageBoxButtonType.Confirm:
					return "U_MAIN_010_BUTTON";
				case MessageBoxButtonType.Cancel:
					return "U_MAIN_010_BUTTON_03";
				case MessageBoxButtonType.Pay:
					return "U_MAIN_010_BUTTON_05";
				case MessageBoxButtonType.Delete:
					return "U_MAIN_010_BUTTON_04";
				default:
					return "U_MAIN_010_BUTTON_03";
			}
		}
	}
};

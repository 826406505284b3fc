/*
 * Popup that shows a CardItem's details: a 96-pixel icon, a name text with the card name put in
 * for $V1, an intensity number and a fixed description text. The close button closes this view.
 */
using System;
using UnityEngine;
using DivinaMProtocol;

public class MyFragmentDetailPanelController : UIView
{
    public DNMIcon cardIcon;
    public UILabel cardNameLabel;
    public NumberIcon cardIntensitySprite;
    public UILabel cardDescribeLabel;
    public UIButton closeBtn;

    protected override void Awake()
    {
        base.Awake();
        EventDelegate.Add(closeBtn.onClick, closeBtnClickHandler);
        
    }
    protected override void OnShow(object info)
    {
        if (cardIcon == null)
        {
            return;
        }
        if (info == null)
        {
            return;
        }
        CardItem card = info as CardItem; 
        if (card == null)
        {
            return;
        }
        cardIcon.width = 96;
        cardIcon.height = 96;
        cardIcon.UpdateValue(card);
        cardNameLabel.text = ConstDataUtil.GetUIText(831).Replace("$V1", card.GetCardName());
        // The sprite number is one less than the intensity, so intensity 3 shows 2.
        cardIntensitySprite.Number = (int)(card.Data.n_INTENSITY - 1);
        cardDescribeLabel.text = ConstDataUtil.GetUIText(832);
    }

    private void closeBtnClickHandler()
    {
        Singleton<UIManager>.Instance.Close(this, false);
    }
    
    
}

/*
 * Fills a card detail panel from a CardItem passed to OnShow. It shows the icon, name, level text,
 * magic area, class, intensity, HP, attack and defence. The close button closes the panel.
 */
using UnityEngine;

public class SimpleCardDetailPanelController : UIView {

    public DNMIcon cardIcon;
    public UILabel cardNameLabel;
    public UILabel cardInfoLabel;
    public NumberIcon cardMagicAreaSprite;
    public UISprite cardClassSprite;
    public NumberIcon cardIntensitySprite;

    public UILabel hpLabel;
    public UILabel attackLabel;
    public UILabel defenceLabel;
    
    public UIButton closeBtn;

	protected override void Awake () {
        base.Awake();
        EventDelegate.Add(closeBtn.onClick, closeBtnClickHandler);
	}

    protected override void OnShow(object info) {
        // Null info, or info that is not a CardItem, leaves the panel showing whatever it held
        // before.
        if (info == null) {
            return;
        }

        var item = info as CardItem;
        if (item == null) {
            return;
        }

        cardIcon.UpdateValue(item);
        cardNameLabel.text = item.GetCardName();
        cardInfoLabel.text = ConstDataUtil.GetUIText(95, item.Level);

        int magicValue = item.Data.n_MAGICAREA;
        int value = 1;
        // Finds which of the first six bits the magic area equals. A value of 8 is bit 3, so the
        // sprite number is 3. Values 0, 3 or 64 match no single bit and show number 0.
        for (int i = 0; i < 6; ++i) {
            int bitValue = 1 << i;
            if (magicValue == bitValue) {
                value = i + 1;
                break;
            }
        }
        if (cardMagicAreaSprite != null) {
            cardMagicAreaSprite.Number = value - 1;
        }

        cardClassSprite.spriteName = ConstDataUtil.GetClassIconName(item.Role, item.MagicField);
        // An intensity of 1 shows sprite number 0.
        cardIntensitySprite.Number = item.Data.n_INTENSITY - 1;

        hpLabel.text = item.HealthPoint.ToString();
        attackLabel.text = item.Attack.ToString();
        defenceLabel.text = item.Defence.ToString();
    }

    private void closeBtnClickHandler() {
        UIManager.Instance.Close(this);
    }

}

/*
 * Shows one card icon in a chemistry row. The name label follows ItemID on redraw, and the name
 * tip is visible only while the icon is pressed. SetBlackMask dims locked cards and hides their
 * effect.
 */
using System;
using UnityEngine;

public class ChemistryIconRenderer : BaseItemRenderer<int> {

    public GameObject nameTipObj;
    public UISprite spriteName;
    public UILabel labelName;
    public GameObject effect;

    public ChemistryIconRenderer() {
        UpwardFunctionName = "ChemistryIconClickHandler";
    }


    protected override void Awake()
    {
        base.Awake();
        iconItemIcon.Type = DNMIcon.IconType.CARD;
    }

    public virtual void OnPress(bool isPress) {
        NGUITools.SetActive(nameTipObj.gameObject, isPress);
    }

    protected override void Redraw() {
        labelName.text = ConstDataUtil.GetCardName(ItemID);
        base.Redraw();

    }

    public void SetBlackMask(bool bEnable) {

        if (bEnable) {

            var iconWidget = iconItemIcon.GetComponent<UIWidget>();
            // Masked cards are tinted to 30% grey and their effect object is turned off; unmasking
            // restores white and shows the effect again.
            iconWidget.color = new Color(0.3f,0.3f,0.3f);
        } else {

            var iconWidget = iconItemIcon.GetComponent<UIWidget>();
            iconWidget.color = Color.white;
        }

        NGUITools.SetActive(effect.gameObject,!bEnable);
    }
}

/*
 * Collects an activation code. The confirm button is enabled only while the input label has text.
 * Confirming raises ConfirmActivationCodeEvent with that text, or shows UI text 570 when the text
 * is empty.
 */
using System;
using UnityEngine;

public class ActivationCodeController : UIView {
    public UIInput ActivationCodeField;
    public UIButton ConfirmBtn;

    public event Action<string> ConfirmActivationCodeEvent;

    protected override void Awake() {
        base.Awake();
        UIEventListener.Get(ConfirmBtn.gameObject).onClick += ConfirmHandler;
        EventDelegate.Add(ActivationCodeField.onChange, WorldChangeHandler);
        // A character limit of 0 lets the NGUI input accept text of any length.
        ActivationCodeField.characterLimit = 0;
    }

    protected override void OnShow(object info) {
        ActivationCodeField.defaultText = string.Empty;
        // The button starts disabled each time the view is shown, and WorldChangeHandler enables
        // it once the label holds text.
        ConfirmBtn.isEnabled = false;
    }

    private void ConfirmHandler(GameObject go) {
        if (ActivationCodeField.label.text.Length <= 0) {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(570));
        } else {
            if (ConfirmActivationCodeEvent != null) {
                ConfirmActivationCodeEvent(ActivationCodeField.label.text);
            }
        }
    }

    private void WorldChangeHandler() {
        ConfirmBtn.isEnabled = !string.IsNullOrEmpty(ActivationCodeField.label.text);
    }

}

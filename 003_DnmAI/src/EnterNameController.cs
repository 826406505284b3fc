/*
 * Takes a player name. Confirm stays disabled until the label has text. Confirming shows UI text
 * 570 for a name that ConstDataUtil.CheckDirtyName flags, and otherwise raises ConfirmNameEvent
 * with the text.
 */
using System;
using UnityEngine;

public class EnterNameController : UIView {
    public UIInput NameField;
    public UIButton ConfirmBtn;

    public event Action<string> ConfirmNameEvent;

    protected override void Awake() {
        base.Awake();
        UIEventListener.Get(ConfirmBtn.gameObject).onClick += ConfirmHandler;
        EventDelegate.Add(NameField.onChange, WorldChangeHandler);
        // A limit of 0 puts no length cap on the typed name.
        NameField.characterLimit = 0;
    }

    protected override void OnShow(object info) {
        NameField.defaultText = string.Empty;
        ConfirmBtn.isEnabled = false;
    }

    private void ConfirmHandler(GameObject go) {
        if (ConstDataUtil.CheckDirtyName(NameField.label.text)) {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(570));
        } else if (ConfirmNameEvent != null) {
            ConfirmNameEvent(NameField.label.text);
        }
    }

    private void WorldChangeHandler() {
        ConfirmBtn.isEnabled = !string.IsNullOrEmpty(NameField.label.text);
    }

}

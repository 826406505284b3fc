/*
 * Adds a GM tool menu. One button toggles the menu panel open and shut, and the panel lists one
 * button per GMFuncID. A click opens the cheat code view, reloads the 1AppStartup scene or calls
 * AssetManager.Clean. CheatCodeCtrl calls CloseMenu to hide the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galnevia.Tutorial;

public class GMToolCtrl : FuncListPanel<GMToolCtrl.GMFuncID> {

    public enum GMFuncID {
        CheatCode,
        EveryPlay,
        Restart,
        DeletePatch
    }

    public override string Title { get { return string.Empty; } }

    public UIButton gmtoolBtn;
    public GameObject menuView;
    public UIButton closeMenuBtn;
    public CheatCodeCtrl cheatCodeView;
    private List<ButtonParam> buttonList;

    /// <summary>
    /// The menu counts as open while its panel object is active itself, regardless of its parents.
    /// </summary>
    private bool IsOpenMenu {
        get { return menuView.activeSelf;  }
    }

    protected override void Awake() {
        base.Awake();
        EventDelegate.Add(gmtoolBtn.onClick, GMToolBtnClickHandler);
        EventDelegate.Add(closeMenuBtn.onClick, GMToolBtnClickHandler);
    }

    public override List<ButtonListParam> CreateList() {
        var list = new List<ButtonListParam>();
        var idArray = Enum.GetValues(typeof(GMFuncID));
        // Buttons follow the enum's value order, each labelled with its enum name and carrying its
        // integer as the command ID, so adding a member adds a button.
        foreach (GMFuncID type in idArray) {
            var data = new ButtonListParam { iCommandID = (int)type, buttonText = type.ToString() };
            list.Add(data);
        }
        return list;
    }

    public override void OnButtonClick(GMFuncID type) {
        switch (type) {
            case GMFuncID.CheatCode:
                NGUITools.SetActive(cheatCodeView.gameObject, true);
                UIManager.Instance.Popup(cheatCodeView);
                break;

            // EveryPlay gets a button but does nothing when clicked.
            case GMFuncID.EveryPlay:
                break;

            case GMFuncID.Restart:
				UIManager.Instance.LoadScene("1AppStartup", false);
                break;

            case GMFuncID.DeletePatch:
                AssetManager.Instance.Clean(true);
                break;      
        }
    }

    public void CloseMenu() {
        NGUITools.SetActive(menuView, false);
    }

    private void GMToolBtnClickHandler() {
        NGUITools.SetActive(menuView, !IsOpenMenu);
    }

    protected override void OnReset() {

    }
}

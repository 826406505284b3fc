/*
 * Age-range prompt shown before the pay store. Each range button stores a diamond limit on
 * PayStoreModule, then either shows message 980 when CheckDiamondLimit(0) reports true, or opens
 * the store. Ranges 1 and 2 use const variables 262 and 263, which are also shown in the two
 * labels, and ask a confirm/cancel question first. Range 3 passes -1 and opens the store without
 * asking. Opening the store or cancelling closes this view.
 */
using UnityEngine;
using JsonFx.Json;

public class AgeRequirementController : UIViewContainer {
    // Warning: 인스펙터 퍼블리셔와 연결돼 있습니다.
    [SerializeField]
    private UIButton range1Btn;
    [SerializeField]
    private UIButton range2Btn;
    [SerializeField]
    private UIButton range3Btn;
    [SerializeField]
    private UIButton termsOfStoreBtn;
    [SerializeField]
    private DNMText range1Field;
    [SerializeField]
    private DNMText range2Field;
    
    public override string Title {
        get {
            // The title is the GameObject's name.
            return base.name;
        }
    }

    protected override void Start() {
        base.Start();

        EventDelegate.Set(range1Btn.onClick, Range1BtnClickHandler);
        EventDelegate.Set(range2Btn.onClick, Range2BtnClickHandler);
        EventDelegate.Set(range3Btn.onClick, Range3BtnClickHandler);
        EventDelegate.Set(termsOfStoreBtn.onClick, TermsOfStoreBtnClickHandler);

        range1Field.UpdateText(ConstDataUtil.GetIVariable(262));
        range2Field.UpdateText(ConstDataUtil.GetIVariable(263));
    }

    private void Range1BtnClickHandler() {
        this.CheckAndOpenStore(ConstDataUtil.GetIVariable(262), true);
    }

    private void Range2BtnClickHandler() {
        this.CheckAndOpenStore(ConstDataUtil.GetIVariable(263), true);
    }

    private void Range3BtnClickHandler() {
        this.CheckAndOpenStore(-1, false);
    }

    private void TermsOfStoreBtnClickHandler() {
        Application.OpenURL(Config.TermsOfStoreUrl);
    }

    private void CheckAndOpenStore(int limit, bool checkParent = false) {
        // The limit is stored on the module before the check and stays set even when the check
        // blocks the store.
        ModuleBase<PayStoreModule>.Instance.DiamondLimit = limit;
        if (ModuleBase<PayStoreModule>.Instance.CheckDiamondLimit(0) == true) {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(980));
            return;
        }

        if (checkParent == true) {
            // Yes runs ParentCheckHandler, which opens the store, and No runs CancelHandler, which
            // only closes this view.
            ButtonParam yesBtn = new ButtonParam();
            yesBtn.buttonText = ConstDataUtil.GetUIText(978);
            yesBtn.buttonCallback = ParentCheckHandler;
            yesBtn.buttonType = ButtonParam.MessageBoxButtonType.Confirm;

            ButtonParam noBtn = new ButtonParam();
            noBtn.buttonText = ConstDataUtil.GetUIText(979);
            noBtn.buttonCallback = CancelHandler;
            noBtn.buttonType = ButtonParam.MessageBoxButtonType.Cancel;

            MessageBoxShower msgBox = new MessageBoxShower(ConstDataUtil.GetUIText(976), yesBtn, noBtn);

            msgBox.SetTitle(ConstDataUtil.GetUIText(977), Color.red);
            DNMTools.ShowMessage(msgBox, true, false);
        }
        else {
            // Without the confirmation step the store opens at once; the handler does not read its
            // GameObject argument, so null is passed.
            ParentCheckHandler(null);
        }
    }

    private void CancelHandler(GameObject go) {
        Singleton<UIManager>.Instance.Close(this, false);
    }

    private void ParentCheckHandler(GameObject go) {
        // In the "4Main" scene the store opens as a full page, and in any other scene as a popup.
        if (Application.loadedLevelName == "4Main")
            Singleton<UIManager>.Instance.OpenNextPage(UIName.PayStore, null);
        else
            Singleton<UIManager>.Instance.Popup(UIName.PayStorePopup); //store popup

        // stop age requirement
        Singleton<UIManager>.Instance.Close(this, false);
    }
}

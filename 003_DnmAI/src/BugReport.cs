/*
 * Bug report form. Awake wires the send button and the description input, fills in the player's
 * name and the current local time, and loads the question-type selector with four entries,
 * defaulting to GAMEPLAY. The send button is enabled only while the description is non-empty and
 * the player's report block time has passed, checked again on each input change and on every
 * FixedUpdate. Sending packs the client version, device and screen data, the chosen type and both
 * inputs into a request, and a BugReportRes reply swaps the form panel for the response panel.
 */
using UnityEngine;
using System.Collections.Generic;

using DivinaMProtocol;
using DivinaMProtocol.Common;

public class BugReport : UIViewContainer
{
    public UILabel labelName;
    public UILabel labelReportTime;
    public UIInput inputQuestionDescription;
    public UIInput inputContactMail;
    public UIButton btnSend;
    public TypeSelector QuestionTypeSelector;
    private QuestionType selectedType;
    public GameObject objMainPanel;
    public GameObject objResponsePanel;
    private bool IsButtonLock = false;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(983);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(btnSend.gameObject).onClick += OnClickSendBtn;
        EventDelegate.Add(inputQuestionDescription.onChange, InputHandler);

        labelName.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name;
        labelReportTime.text = System.DateTime.Now.ToString();


        QuestionTypeSelector.OnSelectionChanged += QuestionTypeSelectorChangedHandler;
        List<MenuData> listTypeData = new List<MenuData>();
        listTypeData.Add(new MenuData(ConstDataUtil.GetUIText(1189), QuestionType.GAMEPLAY));
        listTypeData.Add(new MenuData(ConstDataUtil.GetUIText(1190), QuestionType.GAMESYSTEM));
        listTypeData.Add(new MenuData(ConstDataUtil.GetUIText(1191), QuestionType.ACCOUNT_CHARGE));
        listTypeData.Add(new MenuData(ConstDataUtil.GetUIText(1192), QuestionType.ACTIVITY));

        QuestionTypeSelector.DataProvider = listTypeData;
        // Matches the first selector entry, so a send without touching the selector reports
        // GAMEPLAY.
        selectedType = QuestionType.GAMEPLAY;
    }
    protected override void OnShow(object info)
    {
        base.OnShow(info);
        // Each show starts again from the form panel, hiding the response panel left by an earlier
        // send.
        NGUITools.SetActive(objMainPanel.gameObject, true);
        NGUITools.SetActive(objResponsePanel.gameObject, false);
    }
    void FixedUpdate()
    {
        // Polling lets the button enable itself once the block time passes, even when the text
        // does not change.
        InputHandler();
    }
    void InputHandler()
    {
        // BugReportBlockTime is compared with the server's Unix time; while it lies in the future
        // the button stays disabled whatever has been typed.
        if (ModuleBase<PlayerDataModule>.Instance.BugReportBlockTime > ServerTime.UnixTimeStamp)
        {
            btnSend.isEnabled = false;
            return;
        }
        btnSend.isEnabled = (string.IsNullOrEmpty(inputQuestionDescription.value) ? false : true);
    }

    protected override void OnShowLater()
    {
    }

    protected override void OnHide()
    {
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnReset()
    {
    }

    void QuestionTypeSelectorChangedHandler(MenuData item)
    {
        // item.Data holds the QuestionType given to MenuData in Awake, so the cast only holds for
        // entries built the way they are there.
        selectedType = (QuestionType)item.Data;   
    }

    void OnClickSendBtn(GameObject Btn)
    {
        BugReportReq req = new BugReportReq();
        req.ClientVersion = string.Format("{0}(Build.{1})", CommonData.AppVersion, DNMTools.GetClientBuild());
        // The connection type, screen width and height, and question type are narrowed to short
        // for the request.
        req.ConnectionType = (short)Application.internetReachability;
        req.Hardware = SystemInfo.deviceModel;
        req.OS = SystemInfo.operatingSystem;
        req.DisplayWidth = (short)Screen.width;
        req.DisplayHeight = (short)Screen.height;
        req.Memory = SystemInfo.systemMemorySize;
        req.QuestionType = (short)selectedType;
        req.Description = inputQuestionDescription.value;
        req.ContactMail = inputContactMail.value;
        Singleton<GameServerService>.Instance.SendCommand(req, (ServerServiceEvent evt) => {
            // Only a BugReportRes reply switches panels; any other reply leaves the form and its
            // inputs as they are.
            if (evt.data is BugReportRes)
            {
                NGUITools.SetActive(objMainPanel.gameObject, false);
                NGUITools.SetActive(objResponsePanel.gameObject, true);
            }
        });
    }
}

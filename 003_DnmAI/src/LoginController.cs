/*
 * Drives the login screen of a Unity NGUI app, from the opening effect through to loading the main
 * or patch scene. Awake builds a queue of asynchronous steps: patch URL lookup, device token,
 * client version check, asset version check, text data, const data, then login. Each step's
 * callback calls Next to run the following one. Failures open retry dialogs that re-run
 * currentMethod, so the chain never skips ahead. When the queue empties, CompleteHandler uses
 * loginResult to start the new-player tutorial or the first-data load that ends in a scene change.
 * In semi-debug mode the player can also pick a login region.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Login;
using DivinaMProtocol.Player;
using Galnevia.Common;
using Galnevia.Tutorial;
using UnityEngine;

public class LoginController : UIView
{
    /// <summary>
    /// Prefab that Awake instantiates under releaseLoginGroup and drives as the opening movie.
    /// </summary>
    private const string LOGIN_EFFECT_PATH = "FX/U_MAIN_048_FX_01";
    /// <summary>
    /// PlayerPrefs key. Login writes 1 to it, and RetrievePatchUrlHandler reads it with a default
    /// of 0 to decide whether the terms-of-use popup must be shown.
    /// </summary>
    public const string TERMS_OF_USE_CHECKED_NAME = "TermsOfUseCheckedNameLoginController";

    [SerializeField]
    private GameObject progressPanel;
    [SerializeField]
    private UIProgressBar progressBar;
    /// <summary>
    /// Created fresh by StartLoadFirstData; OnNextStep reads its request counters to fill the
    /// progress bar.
    /// </summary>
    private LoadFirstDataStep loadFirstDataStep;

    public UILabel labelInviteCode;
    public UILabel labelVersion;

    public GameObject editorLoginGroup;
    public GameObject releaseLoginGroup;
    public GameObject LoginButton;
    public GameObject LocalLoginButton;
    public UILabel StatusLabel;

    public GameObject touchScreenButton;
    public UIButton accountBtn;
    public UIButton guestLoginBtn;
    public UILabel nowAccountField;

    public RegionListController regionListPanel;
    public AccountPanelController accountPanel;

    public TweenEffect touchScreenEffect;
    private TweenEffect openningMovie;

    public GameObject accountGroup;
    public UIButton btnInheritance;
    public UIButton btnSelectRegion;

    public UILabel labelSelectedRegion;
    public GameObject accountLoginGroup;
    public UILabel labelLastLoginServer;

    public UILabel labelSelectedRegion2;
    public UILabel labelSelectedRegion2Status;
    public UILabel labelSelectedRegionStatus;

    private bool mIsLocal;
    /// <summary>
    /// Read only in Awake, where it sets whether accountLoginGroup starts active.
    /// </summary>
    private bool defaultAccountLogin;
    /// <summary>
    /// Set to true in Awake only under semi-debug mode; it gates the region button, its click
    /// handler and the default-region setup.
    /// </summary>
    private bool defaultSelectRegion;

    /// <summary>
    /// Ordered login steps that Next dequeues one at a time. OnEnterGameServerRes can add Login
    /// back after a failed entry.
    /// </summary>
    private Queue<Action> queue;
    /// <summary>
    /// Last step dequeued. The retry handlers invoke it again, so a retry repeats the failed step
    /// instead of advancing the queue.
    /// </summary>
    private Action currentMethod;

    /// <summary>
    /// Assigned only on a success_NewPlayer or success_LoginToGameServer entry result;
    /// CompleteHandler branches on it.
    /// </summary>
    private Response_Result loginResult;

    private void StartLoadFirstData()
    {
        // OnNextStep runs as each request advances and OnCompleteStep when all are done.
        loadFirstDataStep = new LoadFirstDataStep(OnNextStep, OnCompleteStep);
        NGUITools.SetActive(progressPanel, true);
        loadFirstDataStep.Start();
    }

    private void OnNextStep()
    {
        // The float casts avoid integer division. For example, request 3 of 12 gives 0.25 rather
        // than 0.
        progressBar.value = (float)loadFirstDataStep.nowRequestIndex / (float)loadFirstDataStep.totalRequest;
    }

    private void OnCompleteStep()
    {
        // Pending patch files take precedence over everything else and send the player to the
        // "3Patch" scene.
        if (Singleton<AssetManager>.Instance.ListPatchFiles().Length > 0)
        {
            DNMTools.LoadLevel("3Patch", true);
            return;
        }
        // A running party tutorial lands on the Map UI of "4Main"; every other case opens the Main
        // UI.
        if (TutorialManager.Instance.IsRunning && TutorialManager.Instance.CurrentScript is PartyTutorialScript)
        {
            DNMTools.LoadLevel("4Main", UIName.Map, null, true);
            return;
        }
        DNMTools.LoadLevel("4Main", UIName.Main, null, true);
    }

    /// <summary>Nếu không Semi thì không cho chọn Region</summary>
    protected override void Awake()
    {
        if (Config.IsSemiDebugMode)
        {
            defaultSelectRegion = true;
            // Moves the region button to y = 170 while keeping its x and z.
            Vector3 v = new Vector3(btnSelectRegion.transform.localPosition.x, 170, btnSelectRegion.transform.localPosition.z);
            btnSelectRegion.transform.localPosition = v;
        }

        base.Awake();

        // With AppVersion "1.0", NowVersion 12 and client build 300, the label reads
        // "1.0.12(Build.300)".
        this.labelVersion.text = string.Format("{0}.{1}(Build.{2})", CommonData.AppVersion, Singleton<AssetManager>.Instance.NowVersion, DNMTools.GetClientBuild());

        UIEventListener.Get(btnInheritance.gameObject).onClick += OnInheritanceClick;

        if (defaultSelectRegion)
        {
            UIEventListener.Get(btnSelectRegion.gameObject).onClick += OnSelectRegion;
            NGUITools.SetActive(this.btnSelectRegion.gameObject, true);
            // A region already chosen fills both label pairs with its name and status text.
            if(LoginServerService.Instance.CurrentRegion != null)
            {
                this.labelSelectedRegion.text = LoginServerService.Instance.CurrentRegion.Name;
                this.ChangeServerRegionStatusLabelColor(this.labelSelectedRegionStatus, LoginServerService.Instance.CurrentRegion.Status);
                this.labelSelectedRegion2.text = LoginServerService.Instance.CurrentRegion.Name;
                this.ChangeServerRegionStatusLabelColor(this.labelSelectedRegion2Status, LoginServerService.Instance.CurrentRegion.Status);
            }
            else //預設
            {
                // With no current region, the first entry of ListRegion becomes the default. Its
                // Url is stored under the "IP" pref, and the second label pair is cleared.
                var defaultData = new RegionSetting();
                defaultData = LoginServerService.Instance.ListRegion[0] as RegionSetting;
                PlayerPrefs.SetString("IP", defaultData.Url);
                // SetRegion repeats the same three assignments, so both paths leave
                // LoginServerService in the same shape.
                LoginServerService.Instance.ServerUrl = Config.LoginServerURL;
                LoginServerService.Instance.CurrentRegion = defaultData;
                this.labelSelectedRegion.text = defaultData.Name;
                this.ChangeServerRegionStatusLabelColor(this.labelSelectedRegionStatus, defaultData.Status);

                this.labelSelectedRegion2.text = string.Empty;
                this.labelSelectedRegion2Status.text = string.Empty;
            }
        }
        else
        {
            NGUITools.SetActive(this.btnSelectRegion.gameObject, false);
        }

        if (labelInviteCode != null)
        {
            int code = LocalDataUtil.Load<int>(PlayerLocalData.inviteCode);
            // A stored code of 0 means there is none and shows an empty label. Otherwise the "N0"
            // invariant format groups thousands, so 1234567 displays as "1,234,567".
            labelInviteCode.text = (code == 0) ? string.Empty : code.ToString("N0", CultureInfo.InvariantCulture);
            Debug.Log("InviteCode=" + code);
        }
        NGUITools.SetActive(btnInheritance.gameObject, true);

        // The prefab is instantiated only once. When it has no TweenEffect, one is added with a
        // single parallel setting holding every Once-style UITweener under it, inactive children
        // included; Loop and PingPong tweeners are left out.
        if (openningMovie == null)
        {
            GameObject prefab = Resources.Load<GameObject>(LOGIN_EFFECT_PATH);
            if (prefab != null)
            {
                GameObject go = NGUITools.AddChild(releaseLoginGroup, prefab);
                openningMovie = go.GetComponent<TweenEffect>();
                if (openningMovie == null)
                {
                    openningMovie = go.AddComponent<TweenEffect>();

                    UITweener[] components = go.GetComponentsInChildren<UITweener>(true);
                    if (components != null)
                    {
                        TweenEffect.TweenSetting setting = new TweenEffect.TweenSetting();
                        setting.Type = TweenEffect.TweenType.Parallel;
                        setting.TweenerList = new List<UITweener>();

                        foreach (UITweener tweener in components)
                        {
                            if (tweener.style == UITweener.Style.Once)
                            {
                                setting.TweenerList.Add(tweener);
                            }
                        }
                        openningMovie.AddTweenSetting(setting);
                    }
                }
                // Starts playback with no end callback. Start later calls PlayOpeningMovie, which
                // rewinds and replays it with OpenningMovieEndHandler.
                openningMovie.Execute();
            }
        }

        editorLoginGroup.SetActive(false);
        releaseLoginGroup.SetActive(true);

        // RetreivePatchUrl must run first because its handler points AssetManager at the patch URL
        // before the version check and data loads. Login must run last because its responses end
        // the chain.
        queue = new Queue<Action>();
        queue.Enqueue(RetreivePatchUrl);
        queue.Enqueue(RetrieveDeviceToken);
        queue.Enqueue(CheckClientVersion);
        queue.Enqueue(CheckAssetVersion);
        queue.Enqueue(LoadTextData);
        queue.Enqueue(LoadConstData);
        queue.Enqueue(Login);

        // EventDelegate.Set replaces any existing onClick delegates instead of adding to them.
        EventDelegate.Set(accountBtn.onClick, AccountBtnClickHandler);
        accountPanel.CloseEvent += AccountPanelCloseHandler;

        regionListPanel.gameObject.SetActive(false);
        accountLoginGroup.SetActive(defaultAccountLogin);
        labelSelectedRegion.gameObject.SetActive(true);
        accountPanel.gameObject.SetActive(false);
        // accountGroup stays hidden until OpenningMovieEndHandler fades it in.
        accountGroup.SetActive(false);
        NGUITools.SetActive(nowAccountField.gameObject, false);
        NGUITools.SetActive(accountBtn.gameObject, false);
    }

    private void UpdateGuestLoginButton()
    {
    }

    /// <summary>
    /// Tap handler for this object's collider. A tap during the opening movie only skips it; a
    /// later tap starts the login chain once the touch button is showing.
    /// </summary>
    private void OnClick()
    {
        if (openningMovie != null && openningMovie.IsRunning)
        {
            SkipOpeningMovie();
            return;
        }
        if (touchScreenButton.activeSelf)
        {
            OnLoginClick(null);
            return;
        }
    }

    private void OnSelectRegion(GameObject go)
    {
        // Toggles the region list, and refreshes its contents only when opening it.
        bool RegionListIsActive = NGUITools.GetActive(regionListPanel.gameObject);
        regionListPanel.gameObject.SetActive(!RegionListIsActive);
        if (RegionListIsActive == false)
        {
            regionListPanel.UpdateInfo();
        }
    }

    public void SetRegion(object data)
    {
        // Data that is not a RegionSetting is ignored. Only the first label pair is updated, and
        // the OnSelectRegion call toggles the open list closed.
        var region = data as RegionSetting;
        if (region != null)
        {
            PlayerPrefs.SetString("IP", region.Url);
            LoginServerService.Instance.ServerUrl = Config.LoginServerURL;
            LoginServerService.Instance.CurrentRegion = region;
            this.labelSelectedRegion.text = region.Name;
            this.ChangeServerRegionStatusLabelColor(this.labelSelectedRegionStatus, region.Status);
            OnSelectRegion(null);
        }
    }

    private void PlayOpeningMovie()
    {
        // Hides the touch button during playback. Without a movie, the end handler runs at once.
        touchScreenButton.SetActive(false);
        if (openningMovie != null)
        {
            openningMovie.MoveToFirst();
            openningMovie.Execute(OpenningMovieEndHandler);
        }
        else
        {
            OpenningMovieEndHandler(null);
        }
    }

    private void SkipOpeningMovie()
    {
        if (openningMovie == null)
        {
            return;
        }
        // Jumps every tween to its final state before stopping, then calls the end handler
        // directly.
        openningMovie.MoveToEnd();
        openningMovie.Stop();
        OpenningMovieEndHandler(null);
    }

    private void OpenningMovieEndHandler(IOperation op)
    {
        // Shows the touch button and starts its effect only if hidden, so this can run more than
        // once without restarting the effect.
        if (touchScreenButton.activeSelf == false)
        {
            touchScreenButton.SetActive(true);
            touchScreenEffect.Execute();
        }
        accountGroup.SetActive(true);
        // Fades accountGroup from 0 to 1 over 0.2 s. Sample(0) applies alpha 0 right away, before
        // the tween first advances.
        var tweenAlpha = TweenAlpha.Begin(accountGroup, 0.2f, 1.0f);
        tweenAlpha.from = 0;
        tweenAlpha.Sample(0.0f, false);
        UpdateInfo();
    }

    protected override void Start()
    {
        base.Start();

		// Plays the "LOGIN" clip on channel 0, only if the resource exists.
		var clip = Resources.Load<AudioClip>("LOGIN");
		if (clip != null)
		    Singleton<AudioManager>.Instance.Play(0, clip);

        PlayOpeningMovie();

        NGUITools.SetActive(guestLoginBtn.gameObject, false);
    }

    private void UpdateInfo()
    {
        // A saved USER_NAME selects account/password login; otherwise device-ID login is used.
        // Login later reads Config.LoginType to choose its request.
        string userName = PlayerPrefs.GetString("USER_NAME", string.Empty);
        if (!string.IsNullOrEmpty(userName))
        {
            Config.LoginType = DivinaMProtocol.Login.ConnectToLoginServerReq.Login_Type.login_AccountPassword;
            userName = ConstDataUtil.GetUIText(286) + userName;
        }
        else
        {
            Config.LoginType = DivinaMProtocol.Login.ConnectToLoginServerReq.Login_Type.login_UnityID;
            userName = ConstDataUtil.GetUIText(287);
        }

        nowAccountField.text = userName;
    }

    private void AccountBtnClickHandler()
    {  
        accountPanel.gameObject.SetActive(true);
        // Closing the panel fires CloseEvent, which leads to AccountPanelCloseHandler and
        // refreshes the login type and label.
        Singleton<UIManager>.Instance.Popup(accountPanel);
    }

    private void AccountPanelCloseHandler()
    {
        Singleton<UIManager>.Instance.Close(accountPanel);
        UpdateInfo();
    }

    private void Next()
    {
        // Each step ends by calling this. An empty queue means login succeeded and CompleteHandler
        // takes over.
        if (queue.Count > 0)
        {
            currentMethod = queue.Dequeue();
            currentMethod();
        }
        else
        {
            CompleteHandler();
        }
    }

    private void CompleteHandler()
    {
        // Any other loginResult, including the default value, does nothing.
        switch (loginResult)
        {
            case Response_Result.success_NewPlayer:
                CreatePlayer();
                break;

            case Response_Result.success_LoginToGameServer:
                StartLoadFirstData();
                break;
        }
    }

    /// <summary>
    /// Behaves like RetryHandler: it re-runs the current step. ErrorHandler uses it as its retry
    /// callback.
    /// </summary>
    private void RetryBtnClickHandler(GameObject go)
    {
        if (currentMethod != null)
        {
            currentMethod();
        }
    }

    private void ErrorHandler(IAssetToken token, string message)
    {
        DNMTools.ShowRetryDialog(RetryBtnClickHandler);
    }

    private void CheckClientVersion()
    {
        Debug.Log("Check client version, now=" + DNMTools.GetDeviceVersion());
        Debug.Log(LoginServerService.Instance.ServerUrl);
        LoginServerService.Instance.SendCommand(new ApplicationVersionCheckReq { m_sDeviceVersion = DNMTools.GetDeviceVersion() }, CheckClientVersionHandler);
    }

    private void CheckClientVersionHandler(ServerServiceEvent evt)
    {
        // Direct cast; the response is assumed to be ApplicationVersionCheckRes.
        var res = (ApplicationVersionCheckRes)evt.data;

        Debug.Log("Check client version response, result=" + res.iResultValue);

        // An outdated client stops the chain. The dialog button opens the store page and reloads
        // the "1AppStartup" scene.
        if (res.iResultValue == Response_Result.err_InvalidVersion)
        {
            var okButton = new ButtonParam();
            okButton.buttonText = ConstDataUtil.GetUIText(146);

            okButton.buttonCallback = (go) =>
                {
                    Application.OpenURL(Config.StorePage);
                    Singleton<UIManager>.Instance.LoadScene("1AppStartup");
                };
            Singleton<UIManager>.Instance.Popup(UIName.CheckBox, new MessageBoxShower(ConstDataUtil.GetMessage((int)res.iResultValue), okButton));
        }
        else
        {
            Next();
        }
    }

    private void RetrieveDeviceToken()
    {
        // The Loading UI stays open until RegisterTokenHandler receives the token through the
        // dispatched event.
        Singleton<UIManager>.Instance.Open(UIName.Loading);
        var evt = new NotificationEvent
        {
            type = NotificationEvent.NotificationEventType.RegisterRemoteNotification,
            onRegisterResult = RegisterTokenHandler,
        };
        GameEventManager.DispatchEvent(evt);
    }

    private void RegisterTokenHandler(string token)
    {
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);
        Config.DeviceToken = token;
        Next();
    }

    private void LoadTextData()
    {
        LoadTextDataFromServer();
    }

    private void LoadTextDataFromServer()
    {
        Singleton<UIManager>.Instance.Open(UIName.Loading);
        // Errors go to ConstDataErrorHandler, whose retry re-runs this step through currentMethod.
        var token = Singleton<AssetManager>.Instance.LoadAsset(AssetHelper.GetConstDataPath("DN_TEXTDATA_JP"));

        token.OnComplete += TextDataCompleteHandler;
        token.OnError += ConstDataErrorHandler;
    }

    private void LoadConstData()
    {
        LoadConstDataFromServer();
    }

    private void LoadConstDataFromServer()
    {
        Singleton<UIManager>.Instance.Open(UIName.Loading);
        var token = Singleton<AssetManager>.Instance.LoadAsset(AssetHelper.GetConstDataPath("DN_CONSTDATA_JP"));

        token.OnComplete += ConstDataCompleteHandler;
        token.OnError += ConstDataErrorHandler;
    }

    private void TextDataCompleteHandler(IAssetToken token)
    {
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);
        byte[] bytes = null;
        // Content is either a TextAsset or a raw byte array; both paths yield the bytes to parse.
        if (token.Content is TextAsset)
        {
            var tx = (TextAsset)token.Content;
            bytes = tx.bytes;
        }
        else
        {
            bytes = (byte[])token.Content;
        }

        // Only the text step clears the reader and turns lazy mode off. The const step reads into
        // the same reader without clearing, so it must stay after this one in the queue.
        ConstDataReader.Instance.Clear();
        Singleton<UIManager>.Instance.Open(UIName.Loading);
        ConstDataReader.Instance.isLazyMode = false;
        // Parsing runs as a coroutine on this component; LoadTextDataHandler then closes Loading
        // and advances.
        StartCoroutine(ConstDataReader.Instance.ReadDataAsync(bytes, LoadTextDataHandler));
    }

    private void LoadTextDataHandler()
    {
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);
        Next();
    }

    private void ConstDataCompleteHandler(IAssetToken token)
    {
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);
        byte[] bytes = null;
        if (token.Content is TextAsset)
        {
            var tx = (TextAsset)token.Content;
            bytes = tx.bytes;
        }
        else
        {
            bytes = (byte[])token.Content;
        }

        Singleton<UIManager>.Instance.Open(UIName.Loading);
        StartCoroutine(ConstDataReader.Instance.ReadDataAsync(bytes, LoadConstDataHandler));
    }

    private void LoadConstDataHandler()
    {
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);
        Next();
    }

    private void ConstDataErrorHandler(IAssetToken token, string message)
    {
        // Closes Loading before offering the retry, so the dialog is not left behind the loading
        // view.
        Debug.LogWarning(message);
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);
        DNMTools.ShowRetryDialog(RetryHandler);
    }

    private void RetryHandler(GameObject go)
    {
        if (currentMethod != null)
        {
            currentMethod();
        }
    }

    private void CheckAssetVersion()
    {
        Singleton<UIManager>.Instance.Open(UIName.Loading);
        // Clean(false) runs before CheckVersion; the callback reports only success or failure.
        Singleton<AssetManager>.Instance.Clean(false);
        Singleton<AssetManager>.Instance.CheckVersion(CheckAssetVersionHandler);

        Debug.Log("目前Patch版號=" + Singleton<AssetManager>.Instance.NowVersion);
    }

    private void CheckAssetVersionHandler(bool isSuccess)
    {
        Singleton<UIManager>.Instance.Close(UIName.Loading, false);
        if (isSuccess)
        {
            // Logged after the check so it can be compared with the version logged in
            // CheckAssetVersion.
            Debug.Log("網路Patch版號=" + Singleton<AssetManager>.Instance.NowVersion);

            Next();
        }
        else
        {
            DNMTools.ShowRetryDialog(RetryHandler);
        }
    }

    private void OnLoginClick(GameObject button)
    {
        SwitchTouchScreenEnable(false);
        StartLogin();
    }

    /// <summary>
    /// Also the terms-of-use popup callback. When called from there, Next picks up the step after
    /// RetreivePatchUrl.
    /// </summary>
    private void StartLogin()
    {
        SwitchTouchScreenEnable(false);
        StatusLabel.text = ConstDataUtil.GetUIText(818);
        Next();
    }

    private void SwitchTouchScreenEnable(bool isEnabled)
    {
        // Disabling the collider blocks OnClick while the chain runs. The account group and touch
        // button are hidden as well.
        collider.enabled = isEnabled;
        accountGroup.SetActive(isEnabled);
        touchScreenButton.SetActive(isEnabled);
    }

    private void Login()
    {
        // Reaching Login counts as accepting the terms, so later sessions skip the popup.
        PlayerPrefs.SetInt(TERMS_OF_USE_CHECKED_NAME, 1);

        // Device-ID login sends the device ID as both name and password. Account login also falls
        // back to it when USER_NAME or PASSWORD is missing.
        string deviceId = SystemInfo.deviceUniqueIdentifier;

        switch (Config.LoginType)
        {
            case ConnectToLoginServerReq.Login_Type.login_UnityID:
                LoginServerService.Instance.Login(ConnectToLoginServerReq.Login_Type.login_UnityID, deviceId, deviceId, OnConnectToLoginServerRes);
                break;

            case ConnectToLoginServerReq.Login_Type.login_AccountPassword:
                string name = PlayerPrefs.GetString("USER_NAME", deviceId);
                string password = PlayerPrefs.GetString("PASSWORD", deviceId);

                LoginServerService.Instance.Login(ConnectToLoginServerReq.Login_Type.login_AccountPassword, name, password, OnConnectToLoginServerRes);
                break;

            default:
                // No request is sent for an unknown type, so the chain stops here.
                Debug.LogWarning("不支援的登入方式");
                break;
        }
    }

    private void OnConnectToLoginServerRes(ServerServiceEvent evt)
    {
        // Re-enabled on every response, whatever the result.
        collider.enabled = true;
        if (evt.data != null && evt.data is ConnectToLoginServerRes)
        {
            ConnectToLoginServerRes response = evt.data as ConnectToLoginServerRes;
            GameServerService.Instance.Token = response.Token;

            Debug.Log(response.iResultValue.ToString());
            switch (response.iResultValue)
            {
                // A freshly created account triggers Login again with the same credentials,
                // expecting success_LoginToLoginServer on the second reply.
                case Response_Result.success_CreateNewAccount:
                    Login();
                    break;

                // The game server address comes from this response. The token stored just above is
                // set before entering.
                case Response_Result.success_LoginToLoginServer:
                    GameServerService.Instance.ServerUrl = response.m_strUri;
                    Debug.Log("GameServer Url=" + GameServerService.Instance.ServerUrl);
                    EnterGameServer();
                    break;

                // Both results show a dialog whose button reloads "1AppStartup"; any other result
                // is only logged.
                case Response_Result.err_Password_Invalid:
                case Response_Result.err_ServerInMaintenance:
                    ShowReloginDialog(ConstDataUtil.GetMessage((int)response.iResultValue));
                    break;
            }
        }
        else
        {
            Debug.Log("Error");
        }
    }

    private void ShowReloginDialog(string message)
    {
        var button = new ButtonParam();
        button.buttonText = ConstDataUtil.GetUIText(183);
        button.buttonCallback = ReloginBtnClickHandler;
        DNMTools.ShowMessage(new MessageBoxShower(message, button));
    }

    private void ReloginBtnClickHandler(GameObject go)
    {
        Singleton<UIManager>.Instance.LoadScene("1AppStartup");
    }

    private void EnterGameServer()
    {
        // Blocks taps while the entry request is pending.
        collider.enabled = false;
        // 進入遊戲，並取回玩家的狀態
        EnterGameServerReq request = new EnterGameServerReq();
        ModuleBase<PlayerDataModule>.Instance.SendCommand(request, OnEnterGameServerRes);
        StatusLabel.text = ConstDataUtil.GetUIText(818);
    }

    private void OnEnterGameServerRes(ServerServiceEvent evt)
    {
        EnterGameServerRes response = evt.data as EnterGameServerRes;

        if (response != null)
        {
            // Only these two results count as success. Next then finds the queue empty and runs
            // CompleteHandler.
            if (response.iResultValue == Response_Result.success_NewPlayer || response.iResultValue == Response_Result.success_LoginToGameServer)
            {
                loginResult = response.iResultValue;
                Next();
            }
            else
            {
                // On failure the message is shown, Login is queued again and the touch screen is
                // re-enabled. A tap then goes through StartLogin to Next and retries only the
                // login, skipping the earlier steps.
                DNMTools.ShowMessage((int)response.iResultValue);
                queue.Enqueue(Login);
                SwitchTouchScreenEnable(true);
            }
        }
        else
        {
            // Without a response only the collider is re-enabled; the queue is left as is.
            Debug.Log("Error");
            collider.enabled = true;
        }
    }

    private void OnInheritanceClick(GameObject go)
    {
        Singleton<UIManager>.Instance.Popup(UIName.InheritAccount);
    }

    private void CreatePlayer()
    {
        // The TEACH row found through the two named columns starts the new-player tutorial. If no
        // row is found, only a log line is written and the scene stays on login.
        TEACH teach = ConstDataUtil.DataReader.GetRow<TEACH>(82, new string[] { "n_CONDITION_TYPE", "n_VALUE_1" }, 1, 0);
        if (teach != null)
        {
            TutorialManager.Instance.StartTutorial(teach.s_TEACHBOARD, TutorialItem.Create(teach.n_ID));
        }
        else
        {
            Debug.Log("無法執行創角流程");
        }
    }

    private void RetreivePatchUrl()
    {
        LoginServerService.Instance.SendCommand(new RetreivePatchUrlReq(), RetrievePatchUrlHandler);
    }

    private void RetrievePatchUrlHandler(ServerServiceEvent evt)
    {
        RetreivePatchUrlRes res = (RetreivePatchUrlRes)evt.data;
        Config.BulletinURL = res.AnnounceUrl;
        Config.PATCH_IP = res.Url.Replace("http://", string.Empty);
        Config.TermsOfUseUrl = res.TermsOfUseUrl;
        Config.TermsOfStoreUrl = res.TermsOfStoreUrl;
        Config.ContanctUsUrl = res.ContanctUsUrl;
        Config.APP_STORE_URL = res.AppStoreUrl;
        Config.ANDROID_STORE_URL = res.AndroidStoreUrl;

        Debug.Log("Retrieve patch url=" + Config.PatchURL);
        Singleton<AssetManager>.Instance.ChangeUrl(Config.PatchURL);

        bool isChekced = PlayerPrefs.GetInt(TERMS_OF_USE_CHECKED_NAME, 0) == 1;
        Debug.Log("TermsOfUse=" + isChekced);
        // Without prior acceptance, Next is deferred. The TermsOfUse popup receives StartLogin,
        // which resumes the queue once the user proceeds.
        if (!isChekced)
        {
            SwitchTouchScreenEnable(true);
            Singleton<UIManager>.Instance.Popup(UIName.TermsOfUse, new Action(StartLogin), true, false);
        }
        else
        {
            Next();
        }
    }

    /// <summary>
    /// Byte codes compared against a region's Status in ChangeServerRegionStatusLabelColor.
    /// </summary>
    private enum ServerStatus
    {
        New = 1,
        Smooth = 2
    }

    private void ChangeServerRegionStatusLabelColor(UILabel label, byte status)
    {
        // A null label is ignored. Status 1 maps to UI text 929, status 2 to 302, and any other
        // value to 930.
        if (label == null) return;

        if (status == (byte)ServerStatus.New)
        {
            label.text = string.Format(ConstDataUtil.GetUIText(929));

        }
        else if (status == (byte)ServerStatus.Smooth)
        {
            label.text = ConstDataUtil.GetUIText(302);
        }
        else
        {
            label.text = ConstDataUtil.GetUIText(930);
        }
    }
}

/*
 * Keeps the list of region entries used for login and finds them by app version and client build,
 * or by a substring of their URL. Login requests and every LoginServerReq are stamped with the
 * device version before going to the inherited sender. A WWW error keeps the last command for a
 * retry dialog that resends it through SendCommand. A relogin response or unreadable data shows
 * the relogin dialog, and other responses go to ResponseHandler. No response-ID tracking is done
 * here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using JsonFx.Json;
using DivinaMProtocol;
using DivinaMProtocol.Login;
using DivinaMProtocol.Common;

/// <summary>
/// One selectable server entry; AccessBuild lists the client build numbers allowed to use it.
/// </summary>
public class RegionSetting {

    public List<int> AccessBuild = new List<int>();

    /// <summary>
    /// 伺服器名稱
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 連接地址
    /// </summary>
    public string Url { get; set; }

    /// <summary>
    /// 伺服器狀態
    /// </summary>
    public byte Status { get; set; }

    /// <summary>
    /// 伺服器ID
    /// </summary>
    public string ServerID { get; set; }

    /// <summary>
    /// 遊戲支援版本.
    /// </summary>
    public string Ver { get; set; }
}

public class LoginServerService : ServerService<LoginServerService>{
#region Public Method

    //get listRegion
    public IList ListRegion {
        get{ return listRegion; }
    }

    public void Awake()
    {
        base.Awake();

        serializer.SetCrytorType((Galnevia.Common.DefaultSerializer<ICommand>.CryptorType)CRYPTOR_TYPE.ENUM_LOGIN, false);
    }

    // 由於目前沒有儲存Username, 取得GUID當帳號
    public string CreateUniqueID() {
        // Joins the device identifier with the current local time in whole seconds. For a
        // 60-character result, the first 10 characters are dropped, so the seconds suffix always
        // survives the 50-character cut.
        string uniqueID = string.Format(
            "{0}{1}", 
            SystemInfo.deviceUniqueIdentifier,
            (DateTime.Now.Ticks / TimeSpan.TicksPerSecond).ToString());

        if (uniqueID.Length > 50)
        {
            uniqueID = uniqueID.Substring(uniqueID.Length - 50, 50);
        }

        return uniqueID;
    }

    // Get Valid Region
    public RegionSetting GetValidRegion() {
        if (listRegion == null || listRegion.Count <= 0)
            return null;

        string deviceCurrentVersion = DNMTools.GetDeviceVersion();
        foreach(RegionSetting region in listRegion)
        {
            // The first entry in list order whose Ver equals the app version and whose AccessBuild
            // holds this client's build wins; null entries are skipped.
            if (region != null && region.Ver == CommonData.AppVersion
                && region.AccessBuild.Contains(DNMTools.GetClientBuild()))
            { 
                return region; 
            }    
        }
        return null;
    }

    // 確認IP是否與記錄中相符
    public RegionSetting isCurrentIPCorrect(string ip) {
        if (string.IsNullOrEmpty(ip) || listRegion == null)
            return null;

        foreach (RegionSetting r in listRegion) {
            if (r.Url.IndexOf(ip) >= 0)
                return r;
        }

        return null;
    }
	
	public void ClearRegionSetting() {
		if (listRegion != null) {
			listRegion.Clear();
		}
	}

    public void RegistNewRegion(RegionSetting region) {
        if (region == null)
            return;

        if (listRegion == null) {
            // The list is created on first registration, so regions can be added before any list
            // exists.
            listRegion = new List<RegionSetting>();
        }

        listRegion.Add(region);
    }

    // Get region name by IP
    public string GetRegionNameByIP(string ip) {
        // With no match or no list, the IP itself is returned as the display name.
        if (string.IsNullOrEmpty(ip) || listRegion == null)
            return ip;

        foreach (RegionSetting r in listRegion) {
            if (r.Url.IndexOf(ip) >= 0)
                return r.Name;
        }

        return ip;
    }
#endregion

#region Private Method
    protected override void WWWRequestError(Request req, string error) {
        base.WWWRequestError(req, error);
        // Moves the failed command into retryCommand and clears lastCommand, so the dialog resends
        // exactly that request.
        retryCommand = lastCommand;
        lastCommand = null;

        DNMTools.ShowRetryDialog(RetryHandler);
    }

    private void RetryHandler(GameObject go) {
		if (retryCommand != null) {
			// Going through SendCommand stamps the device version again. Clearing retryCommand
			// afterward makes a repeated click do nothing.
			SendCommand(retryCommand.serverRequest, retryCommand.callBackFunction);
			retryCommand = null;
		}
    }
#endregion

#region ServerService

    public void Login(ConnectToLoginServerReq.Login_Type loginType, string account, string password,
                  Action<ServerServiceEvent> responseCallback) {
        ConnectToLoginServerReq req = new ConnectToLoginServerReq();
        req.m_strAccount = account;
        req.m_strPassword = password;
        req.m_sSourceType = (short)loginType;
        req.m_sDeviceVersion = DNMTools.GetDeviceVersion();
        req.m_ProtocolVersion = DNMTools.GetProtocolVersion();

        // Wrapping the callback lets callers pass null.
        SendCommand(req, delegate(ServerServiceEvent evt) {
            if(responseCallback != null)
                responseCallback(evt); });
    }

    public override void SendCommand(Request req, Action<ServerServiceEvent> responseCallback = null) {

        LoginServerReq loginReq = req as LoginServerReq;
        // Any caller-set device version on a LoginServerReq is overwritten here.
        if (loginReq != null)
            loginReq.m_sDeviceVersion = DNMTools.GetDeviceVersion();

        base.SendCommand(req, responseCallback);
    }

    protected override void ParseServerResponse(RequestCommand cmd, Response res) {
        // Cleared for every response, including unreadable ones.
        lastCommand = null;

        if (res != null) {
            Debug.Log(string.Format(
                "Client收到封包, Request={0}, Response={1}",
                cmd.serverRequest.GetType(),
                res.GetType().ToString()));

            // on relogin
            if ( res is ReloginResponse ) {
			
				// The result value is turned into message text before the relogin dialog shows it.
				DNMTools.ShowReloginDialog(ConstDataUtil.GetMessage((int)res.iResultValue));
            }
            else {
                if ( res is AbortResponse ) {
                    DNMTools.ShowMessage((int)res.iResultValue);
                }

                ServerServiceEvent evt = new ServerServiceEvent();
                evt.data = res;

                ResponseHandler(evt, cmd.serverRequest, cmd.callBackFunction);
            }
        }
        else {
            Debug.Log("Server回傳無法解析的資料, req=" + cmd.serverRequest.GetType());

            // Unreadable data goes straight to relogin here rather than to a retry.
            DNMTools.ShowReloginDialog(ConstDataUtil.GetMessage(1));
        }
    }
#endregion

#region Member Fields
    private List<RegionSetting> listRegion;

    private RequestCommand retryCommand;

    /// <summary>
    /// Public field holding the region chosen by callers; this class neither reads nor writes it.
    /// </summary>
    public RegionSetting CurrentRegion;
#endregion
}

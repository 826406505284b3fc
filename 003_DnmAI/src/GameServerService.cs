/*
 * Sends game-server requests through the inherited queue and handles what comes back. Every
 * request gets the current token before it is sent. An eGameServerReq is replaced by a blank
 * request of the same type that carries the token and the result of passing the original request's
 * JSON to RSAEncryptData. Each parsed response advances a response counter. A retry response,
 * unreadable data or a WWW error keeps the pending command and shows a retry dialog; the RetryReq
 * sent from that dialog compares counters to decide whether to resend, deliver or force a relogin.
 * Requests added as temporary wait in a list and join the queue on the next SendCommand or
 * SendAllTemparoryRequest.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using JsonFx.Json;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Player;

public class GameServerService : ServerService<GameServerService> {

#region Public Properties

    public string Token {
        get { return token; }
        set { token = value; }
    }

    public bool IsConnected {
        // The connection counts as established as soon as a token is assigned, and setting the
        // token back to null turns this false.
        get { return token != null; }
    }

    public int ServerResourcesVersion {
        get; set;
    }

    public Dictionary<string,int> VersionControl {
        set{ dicVersionControl = value; }
    }

    public int GetVersion(VersionType type)
    {
        // Keys are the decimal string of the enum's integer value, so a type whose value is 3 is
        // looked up as "3"; a missing key yields 0.
        int key = (int)type;
        if(dicVersionControl.ContainsKey(key.ToString()))
            return dicVersionControl[key.ToString()];

        return 0;
    }
#endregion

#region MonoBehvaiour
    public void Awake() {
        base.Awake();

        // Selects the game-server cryptor for the inherited serializer by casting the shared
        // CRYPTOR_TYPE value to the serializer's own enum.
        serializer.SetCrytorType((Galnevia.Common.DefaultSerializer<ICommand>.CryptorType)CRYPTOR_TYPE.ENUM_GAME, false);
    }

	
#endregion

#region ServerService

    // Check commands
    public override bool ContainsRequest(System.Type type) {
        // retry的部分
        if(retryCommand != null && retryCommand.serverRequest.GetType() == type)
            return true;

        // A request waiting to be retried also counts as present, so type checks still find it
        // while the retry dialog is open.
        return base.ContainsRequest(type);
    }
	
    /// <summary>
    /// Steps run in a fixed order: response dispatcher, then the GameServerRes sync, then command
    /// dispatcher, then the caller's callback; the callback runs even when evt.data is null.
    /// </summary>
    protected override void ResponseHandler(ServerServiceEvent evt, Request req, Action<ServerServiceEvent> callback) {
        Type reqType = req.GetType();

        if ( evt.data != null ) {
            // dispatch command
            if ( responseDispatcher != null ) {
                responseDispatcher.Dispatch(reqType, evt.data);
            }


            // Dispatch  GameServerRes
            if (evt.data is GameServerRes)
            {
                GameServerRes gameServerRes = (GameServerRes)evt.data;
                // Every GameServerRes overwrites this with its Android resource version field, on
                // any platform.
                ServerResourcesVersion = gameServerRes.ResourceVersionAndroid;

                ModuleManager.Instance.UpdateSyncData(gameServerRes);
            }

            // dispatch control
            if ( commandDispatcher != null ) {
                commandDispatcher.Dispatch(reqType, evt.data);
            }
        }

        if (callback != null)
            callback(evt);
    }

    // Encrypt Request
    public override void SendCommand(Request req, Action<ServerServiceEvent> responseCallback = null) {
        // The new instance comes from the type's parameterless constructor and gets only Token and
        // encryptedData set, so the original's fields reach the server only inside the serialized
        // JSON.
        if (req is eGameServerReq) {
            eGameServerReq eReq = Activator.CreateInstance(req.GetType()) as eGameServerReq;
            eReq.Token = Token;
            eReq.encryptedData = RSAEncryptData(
                JsonWriter.Serialize(req),
                false,
                117,
                128);

            base.SendCommand(eReq, responseCallback);

        }
        else {
            req.Token = Token;

            base.SendCommand(req, responseCallback);
        }

        // 把待發Request發送
        FlushTemparoryRequest();
    }

    // Parse Response
    protected override void ParseServerResponse(RequestCommand cmd, Response res) {
        if (res != null) {

            Debug.Log(cmd);
            Debug.Log(string.Format(
                "Client收到封包, Request={0}, Response={1}",
                cmd.serverRequest.GetType(),
                res.GetType().ToString()));

            // A zero ID leaves the counter unchanged, so only non-zero IDs move the value that
            // RetryHandler compares against.
            if ( res.iResponseID != 0 ) {
                responseID = res.iResponseID;
            }


            // on retry
            if (res is RetryResponse) {
                // do cannot send retry
                if (cmd.serverRequest is RetryReq == false) {
                    // When the failing request was itself a RetryReq, the earlier retryCommand is
                    // kept, so the original request stays the one to resend.
                    retryCommand = lastCommand;
                }


                // SendNextCommand is not called on this branch, so the queue stays stalled until
                // the retry is resolved.
                DNMTools.ShowRetryDialog(RetryBtnClickHandler);
                // cannot send next request
            }
            else {
                // Any response other than a retry ends the wait on the last command.
                lastCommand = null;

                // on relogin
                if (res is ReloginResponse) {
                    DNMTools.ShowReloginDialog(res.iResultValue);
                }
                else {
                    if (res is AbortResponse) {
                        DNMTools.ShowMessage((int)res.iResultValue);
                    }

                    ServerServiceEvent evt = new ServerServiceEvent();
                    evt.data = res;
                    // The next queued request is started before this response's dispatchers and
                    // callback run.
                    SendNextCommand();
                    ResponseHandler(evt, cmd.serverRequest, cmd.callBackFunction);
                }
            }
        }
        else {
            Debug.Log("Server回傳無法解析的資料, req=" + cmd.serverRequest.GetType());

            // do cannot send retry
            if (cmd.serverRequest is RetryReq == false) {
                retryCommand = lastCommand;
            }

            // Unreadable data is treated like a retry response.
            DNMTools.ShowRetryDialog(RetryBtnClickHandler);
        }
    }

    // while occuring www error
    protected override void WWWRequestError(Request req, string error) {
        base.WWWRequestError(req, error);

        // do cannot send retry
        if (req is RetryReq == false) {
            retryCommand = lastCommand;
        }

        DNMTools.ShowRetryDialog(RetryBtnClickHandler);
    }
#endregion

#region Under Normal Command

    // Send Command in next frame
    public void AddTemparoryCommand(Request req
                                , bool bReplaceTheSameType = false) {
        // Uses no callback and leaves isSilent false.
        AddTemparoryCommand(req, null, bReplaceTheSameType);
    }

    public void AddTemparoryCommand(Request req, Action<ServerServiceEvent> responseCallback
                                    , bool bReplaceTheSameType = false, bool isSilent = false) {
        // The token is stamped when the request is added, not when it later leaves the queue.
        req.Token = token;

        // 如果需要以更新形式, 處理重複類型
        if (bReplaceTheSameType) {
            Type reqType = req.GetType();

            // Only the first request of the same type is removed; the break also keeps the loop
            // from continuing over a list it has just changed.
            foreach (RequestCommand temparoryCmd in listTemparoryRequest) {
                if (temparoryCmd.serverRequest.GetType().Equals(reqType)) {
                    listTemparoryRequest.Remove(temparoryCmd);
                    break;
                }
            }
        }

        RequestCommand c = new RequestCommand();
        c.callBackFunction = responseCallback;
        c.serverRequest = req;
        c.isSilent = isSilent;
        listTemparoryRequest.Add(c);
    }

    public void SendAllTemparoryRequest() {
        // An empty list returns without calling SendNextCommand.
        if (listTemparoryRequest.Count == 0)
            return;

        FlushTemparoryRequest();

        SendNextCommand();
    }

    /// <summary>
    /// Moves commands to queRequest in insertion order and then empties the list, so each one is
    /// queued exactly once.
    /// </summary>
    private void FlushTemparoryRequest() {
        if (listTemparoryRequest == null)
            return;

        // flush to queue
        foreach (RequestCommand cmd in listTemparoryRequest) {
            queRequest.Enqueue(cmd);
        }
        listTemparoryRequest.Clear();
    }

    public bool ContainsTemparory(System.Type type) {
        if (listTemparoryRequest == null)
            return false;

        foreach (RequestCommand cmd in listTemparoryRequest) {
            if (cmd.serverRequest.GetType() == type) {
                return true;
            }
        }

        return false;
    }
#endregion

#region Retry Command
    private void SendRetryCommand() {
        RetryReq req = new RetryReq();
        req.Token = token;

        RequestCommand c = new RequestCommand();
        c.serverRequest = req;
        c.callBackFunction = RetryHandler;

        // 記錄送出Retry時的ResponseID
        retryResponseID = responseID;
		
		// The RetryReq is started directly with BeginSendCommand, bypassing this class's
		// SendCommand and its temporary-list flush.
		StartCoroutine(BeginSendCommand(c));
    }

    /// <summary>
    /// Say retryResponseID was recorded as 5. If responseID is still 5, the server never answered
    /// the original, so it is resent. If it is 6, the server did answer, and this retry reply is
    /// handed to the original request's callback. Any other value shows the relogin dialog. Every
    /// case ends by clearing retryCommand.
    /// </summary>
    private void RetryHandler(ServerServiceEvent evt) {
        // 不用處理掉線就斷
        if (retryCommand == null)
            return;

        // 狀態回到最後送出封包前的一格, 即為重送狀態
        if (retryResponseID == responseID) {
            // 重送封包
            Debug.Log("重送封包, req=" + retryCommand.serverRequest.GetType().ToString());

            StartCoroutine(BeginSendCommand(retryCommand));
        }
        // 狀態同步, 有遺失封包
        else if (retryResponseID == responseID - 1) {
            // 直接完成, 回應封包
            Debug.Log("Client取得之前沒收到的封包, req=" + retryCommand.serverRequest.GetType().ToString());

            Request req = retryCommand.serverRequest;
            Action<ServerServiceEvent> callback = retryCommand.callBackFunction;
            ResponseHandler(evt, req, callback);
        }
        // 狀態不同步
        else {
            // 直接掉線
            Debug.LogWarning("重送失敗");

            DNMTools.ShowReloginDialog(ConstDataUtil.GetMessage(1));
        }

        retryCommand = null;
    }

    private void RetryBtnClickHandler(GameObject go) {
        SendRetryCommand();
    }
#endregion

#region Member Fields
    private string token;
    /// <summary>
    /// The last non-zero response ID received from the server.
    /// </summary>
    protected int responseID;

    /// <summary>
    /// The value of responseID when the last RetryReq was sent.
    /// </summary>
    protected int retryResponseID;
    /// <summary>
    /// The command to resend or complete after a retry; null when nothing is pending.
    /// </summary>
    protected RequestCommand retryCommand;

    private Dictionary<string, int> dicVersionControl = new Dictionary<string,int>();

    /// <summary>
    /// Public list of commands waiting to be moved into queRequest.
    /// </summary>
    public List<RequestCommand> listTemparoryRequest = new List<RequestCommand>();	// 待加入Request Command Queue的最時Command
#endregion
}

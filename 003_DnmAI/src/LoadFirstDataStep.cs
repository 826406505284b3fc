/*
 * Loads the first set of player data after login by running eleven steps one at a time. The
 * constructor starts the modules and queues the steps in a fixed order, and Start runs the first
 * one. Each server step passes ServerResponseHandler as its callback, which starts the next step,
 * so a step begins only after the previous response arrives. Steps that send nothing, or send
 * without waiting, call Next themselves. onNext fires before each step, and onComplete fires once
 * the queue is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Player;

public class LoadFirstDataStep
{
    private Action onNext;
    private Action onComplete;
    private Queue<Action> queue;

    /// <summary>
    /// Fixed at the queue's starting size so that progress can be measured as steps leave the
    /// queue.
    /// </summary>
    private int _totalRequest;

    public LoadFirstDataStep(Action onNext, Action onComplete)
    {
        this.onNext = onNext;
        this.onComplete = onComplete;
        //確認Module已初始化
        ModuleManager.Instance.Startup();

        //初始化Step執行List
        queue = new Queue<Action>();
        queue.Enqueue(GetSystemSeries);
        queue.Enqueue(GetInventorySeries);
        queue.Enqueue(GetPlayerExtendInfoSeries);
        queue.Enqueue(GetActivityListSeries);
        queue.Enqueue(GetSocietySeries);
        queue.Enqueue(GetGachaData);  
        queue.Enqueue(GetWorldTreeInfo);
        queue.Enqueue(GetAchievementDataDBCache);
        queue.Enqueue(GetPVPRankRewardData);
        queue.Enqueue(RegisterDeviceToken);
        queue.Enqueue(RestoreLastTransaction);
        _totalRequest = queue.Count;
    }
    #region 執行進度
    public int nowRequestIndex
    {
        get
        {
            // Counts the steps already started: right after Start it is 11 - 10 = 1, and once the
            // queue is empty it equals the total.
            return queue == null ? 0 : _totalRequest - queue.Count;
        }
    }

    public int totalRequest
    {
        get
        {
            return _totalRequest;
        }
    }
    #endregion
    #region Server Service API
    public void Start()
    {
        Next();
    }

    private void Next()
    {
        if (queue.Count > 0)
        {
            // onNext fires after the step leaves the queue, so nowRequestIndex already counts that
            // step when callers read progress.
            Action step = queue.Dequeue();
            if (onNext != null)
                onNext();
            step();
        }
        else
        {
            ShowStatus("登入成功");
            if (onComplete != null)
                onComplete();
        }
    }

    private void ServerResponseHandler(ServerServiceEvent evt)
    {
        // Advances no matter what the response contains.
        Next();
    }

    private void ShowError(string message)
    {
        Debug.LogWarning(message);

        // Logs the message and shows it in a CheckBox view.
        Singleton<UIManager>.Instance.Open(UIName.CheckBox,new MessageBoxShower(message));
    }

    private void ShowStatus(string message)
    {
        // Status text goes only to the log.
        Debug.Log(message);
    }
    #endregion

    private void GetInventorySeries()
    {
        ShowStatus("取得道具與角色資料");
        ModuleBase<PlayerDataModule>.Instance.SendCommand(new InventorySeriesReq(), ServerResponseHandler);
    }
    #region 取得遊戲內設定值
    public void GetPlayerExtendInfoSeries()
    {
        ShowStatus("取得玩家相關延伸資料");
        Singleton<GameServerService>.Instance.SendCommand( new PlayerExtendInfoSeriesReq(),ServerResponseHandler);
    }
    #endregion

    private void GetActivityListSeries()
    {
        ShowStatus("取得活動列表");
        ModuleBase<PlayerDataModule>.Instance.SendCommand(new ActivitySeriesReq(), ServerResponseHandler);
    }

    private void GetSocietySeries()
    {
        ShowStatus("取得社群相關資料");
        ModuleBase<PlayerDataModule>.Instance.SendCommand( new SocietySeriesReq(), ServerResponseHandler);
    }

    private void GetGachaData()
    {
        ShowStatus("取得轉蛋資料");
        ModuleBase<PlayerDataModule>.Instance.SendCommand(new DivinaMProtocol.Gacha.GetGachaInfoReq(), ServerResponseHandler);
    }

    private void GetWorldTreeInfo()
    {
        ShowStatus("取得世界樹資料");
        ModuleBase<PlayerDataModule>.Instance.SendCommand(new DivinaMProtocol.WorldTree.GetWorldTreeInfoReq(), ServerResponseHandler);
    }

    private void GetSystemSeries()
    {
        ShowStatus("取回系統相關資訊");
        ModuleBase<PlayerDataModule>.Instance.SendCommand(new SystemSeriesReq(), ServerResponseHandler);
    }
    #region 成就
    private void GetAchievementDataDBCache()
    {
        ShowStatus("取回成就在DB裡的Cache資訊");
        ModuleBase<AchievementModule>.Instance.SendCommand(new DivinaMProtocol.Achievement.AchievementDataDBReq(),ServerResponseHandler);
    }
    #endregion
    #region PVP
    private void GetPVPRankRewardData()
    {
        ShowStatus("取回PVP排行獎勵在DB裡的資訊");
        ModuleBase<PVPModule>.Instance.SendCommand(new DivinaMProtocol.PVP.PVPRankRewardReq(), ServerResponseHandler);
    }
    #endregion

    #region 檢查上次未完成的流程
    /// <summary>
    /// 檢查上次未完成的購買流程
    /// </summary>
    public void RestoreLastTransaction()
    {
        ShowStatus("檢查上次未完成的交易");
        // The purchase stored in local data is resent only when both its transaction and its
        // product exist.
        StoreKitTransaction transaction = ModuleBase<PlayerDataModule>.Instance.LocalData.LastStoreTransaction;
        StoreKitProduct product = ModuleBase<PlayerDataModule>.Instance.LocalData.LastStoreItem;
        if (transaction != null && product != null)
        {

            ShowStatus("CommandPurchase()");
            // The purchase response continues the chain through ServerResponseHandler; because
            // this is the last step, that leads to onComplete.
            ModuleBase<PayStoreModule>.Instance.CommandPurchase(transaction, product, ServerResponseHandler);
        }
        else
        {
            Debug.LogWarning("=============RestoreLastTransaction===========");

            if (transaction == null)
            {
                ShowStatus("transaction == null");
            }

            if (product == null)
            {
                ShowStatus("product == null");
            }

            // Otherwise any partly stored record is cleared and saved, and the chain moves on
            // without a server call.
            ModuleBase<PlayerDataModule>.Instance.LocalData.LastStoreTransaction = null;
            ModuleBase<PlayerDataModule>.Instance.LocalData.LastStoreItem = null;
            ModuleBase<PlayerDataModule>.Instance.SaveLocalData();
            Debug.LogWarning("==========Clear LastStoreTransaction==========");
            Debug.LogWarning("==========      Clear LastStoreItem ==========");
            Debug.LogWarning("==========        SaveLocalData     ==========");
            Debug.LogWarning("==============================================");
            Next();
        }
    }
    #endregion

    private void RegisterDeviceToken()
    {
        ShowStatus("DeviceToken");
       
        // Only a non-empty token is sent, tagged with the iOS platform. No callback is given, so
        // Next runs at once without waiting for a reply.
        if ( !String.IsNullOrEmpty( Config.DeviceToken ))
        {
            var request = new DivinaMProtocol.Push.RegisterDeviceTokenReq();
            request.deviceToken = Config.DeviceToken;
            request.platform = DivinaMProtocol.Common.DevicePlatform.IOS;

            Singleton<GameServerService>.Instance.SendCommand( request, null );
        }

        Next();
    }
}

/*
 * Runs the treasure hunt screen. It works out the player's current treasure points from server
 * data plus elapsed time, shows them as rabbit icons with a refill countdown, and lets the player
 * send a rabbit to one of three doors or pay gold to investigate first. OnShow resets the view and
 * asks the server for status. The status, investigate and get-item responses fill the three
 * TreasureHuntResult slots through ShowResultItem. The flags m_bHaveInvestigate, m_bHaveGetItem,
 * m_bShowShiftFx and the static ms_bPlayRabbitAnimation decide which clicks are accepted, and
 * ResetInitial returns to the door-choosing state.
 */
using UnityEngine;
using System;
using DivinaMProtocol;
using System.Collections.Generic;
using DivinaMProtocol.SearchTreasure;

public class TreasureHuntControl : UIViewContainer
{
    public UIButton[] InstanceBtns = null;                  //副本选择器
    public DNMButton  InvestigateBtn = null;                //调查按钮
    public UISprite InvestigateBtnGoldIcon = null;          //调查价格图标
    public DNMText PointLabel = null;                       //兔子数量显示
    public DNMText InvestigateLable = null;                 //调查价格显示
    public UITexture BackgroundTexture = null;              //反馈层
    public TreasureHuntResult[] Results = null;             //结果显示
    public GameObject container = null;
    public UIGrid RabbitGrid = null;                        //兔子列表显示
    /// <summary>
    /// Loaded in Awake from Resources; UpdateRabbitGrid creates one copy of it per treasure point.
    /// </summary>
    protected GameObject prefabRabbit = null;               //兔子头像资源
    public GameObject Treasure_glitter_Fx = null;           //特效资源
    /// <summary>
    /// PlayRabbitAnimation creates this as the rabbit that tweens from the grid toward the chosen
    /// door.
    /// </summary>
    protected GameObject prefabRabbitAni = null;            //兔子运送资源
    public DNMButton TipBtn = null;                         //提示按钮
    public UILabel ResidualTimeLabel = null;                //剩余时间
   
    private int m_iMaxTreaurePoint = 0;                     //最大宝物值
    /// <summary>
    /// Estimated locally between server updates: UpdatePlayerInfoUI derives it, and
    /// UpdateRemainTime raises it by one each time a recovery interval passes, below
    /// m_iMaxTreaurePoint.
    /// </summary>
    private int m_iClientTreasurePoint = 0;                 //客户端最新宝物值
    private int m_iServerTreasurePoint = 0;                 //服务器宝物值
    private int m_iServerLastUpdateTime = 0;                //上次更新宝物时间
    /// <summary>
    /// Seconds per recovered point. UpdatePlayerInfoUI divides by it, and UpdateInvestigateTime
    /// also uses it as the cooldown after an investigation.
    /// </summary>
    private int m_iRecoverInterval = 0;                     //恢复时间间隔
    private bool m_bIsShow = false;                         //是否显示
    private bool m_bHaveInvestigate = false;                //是否已经调查
    private bool m_bHaveGetItem = false;                    //是否已取得宝物
    /// <summary>
    /// Door or result index from 0 to 2, or -1 for none. PlayRabbitAnimation indexes
    /// InstanceDoorPos with it, and ShowResultItem marks the matching slot as chosen.
    /// </summary>
    private int m_iChooseIndex = -1;                        //抉择的宝物
    /// <summary>
    /// True while the reveal tweens from ShowResultItem run. Most click handlers ignore input until
    /// OnShiftFxFinishHandler or a background click clears it.
    /// </summary>
    private bool m_bShowShiftFx = false;                    //显示宝物切换
    
    /// <summary>
    /// Public static. CreateInstnaceBtnRect fills it with three fixed local positions, which
    /// PlayRabbitAnimation uses as tween targets.
    /// </summary>
    static public Vector3[] InstanceDoorPos = null;         //副本门位置
    /// <summary>
    /// Built in the buttons' local space, so the position passed to RabbitHover has to be in that
    /// same space.
    /// </summary>
    private List<Rect> m_InstaceBtnRectList = null;         //所有门的范围
    /// <summary>
    /// Index of the door rect last found under the dragged rabbit, or -1 when there is none.
    /// </summary>
    private int m_iRabbitDragOver = -1;                     //是否拖拽到门
    private GameObject m_AnimationRabbitObject = null;      //动画对象
    /// <summary>
    /// Unix seconds of the last successful investigation; the cooldown on the investigate label
    /// counts from here.
    /// </summary>
    private int m_iLastTreasureInvestigateTime = 0;         //探索的时间点
    /// <summary>
    /// Stays false until the first status response, so UpdateRemainTime shows 00:00 and does not
    /// advance points before server data has arrived.
    /// </summary>
    private bool m_bTreasureStatusCheckResponse = false;    //是否已经查询状态
    /// <summary>
    /// Door clicks are ignored while this is true; OnHideLater clears it.
    /// </summary>
    static public bool ms_bPlayRabbitAnimation = false;     //兔子正在运送中

    /// <summary>
    /// Reads the point cap and recovery interval from constant data, builds the door rects, wires
    /// every button and result slot to its handler, and loads each rabbit prefab only if it is not
    /// yet set.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_iMaxTreaurePoint = ConstDataUtil.GetIVariable("n_TREASURE_MAX");
        m_iRecoverInterval = ConstDataUtil.GetIVariable(242);
       
        CreateInstnaceBtnRect();
        UIEventListener.Get(InvestigateBtn.gameObject).onClick += InvestigateBtnClickHandler;
        UIEventListener.Get(BackgroundTexture.gameObject).onClick += BackgroundClickHandler;
        foreach (UIButton button in InstanceBtns)
        {
            UIEventListener.Get(button.gameObject).onClick += InstanceButtonClickHandler;
        }
        foreach(TreasureHuntResult result in Results)
        {
            UIEventListener.Get(result.ResultObj).onClick += ChooseInvestigateResult;
        }

        if (prefabRabbit == null)
        {
            prefabRabbit = Resources.Load("UI/TreasureHunt/TreasureRabbit", typeof(GameObject)) as GameObject;
        }
        if (prefabRabbitAni == null)
        {
            prefabRabbitAni = Resources.Load("UI/TreasureHunt/TreasureRabbitAni", typeof(GameObject)) as GameObject;
        }

        NGUITools.SetActive(TipBtn.gameObject, true);
        UIEventListener.Get(TipBtn.gameObject).onClick += TipBtnClickHandler;
    }
    protected void Update()
    {
        // The countdowns run only between OnShow and OnHideLater.
        if (m_bIsShow)
        {
            UpdateRemainTime();
            UpdateInvestigateTime();
        }
    }
    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(872);
        }
    }
    /// <summary>
    /// ResetInitial clears the previous round first; the status reply may then restore a pending
    /// investigation. The subscription keeps points current while the view is open.
    /// </summary>
    protected override void OnShow(object info)
    {
        ResetInitial();

        TreasureStatusCheckReq t = new TreasureStatusCheckReq();
        Singleton<GameServerService>.Instance.SendCommand(t, TreasureStatusCheckResponse);
        ModuleBase<PlayerDataModule>.Instance.OnPlayerDataChanged += UpdatePlayerInfoUI;
        // Taken from local data, where TreasureInvestigateResponse stores it, so the cooldown
        // carries over when the view is closed and reopened.
        m_iLastTreasureInvestigateTime = ModuleBase<PlayerDataModule>.Instance.LocalData.LastTreasureInvestigateTime;

        SwitchUIFx(true);
        m_bIsShow = true;
    }
    /// <summary>
    /// Returns to the door-choosing state. It clears the round flags, re-enables the doors, hides
    /// every result slot, and puts the gold price and icon back on the investigate button, undoing
    /// ShowInvestigateTime.
    /// </summary>
    protected void ResetInitial()
    {
        m_bHaveInvestigate = false;
        m_bHaveGetItem = false;
        m_bShowShiftFx = false;
        m_iChooseIndex = -1;

        foreach (UIButton button in InstanceBtns)
        {
            button.isEnabled = true;
        }
        foreach (TreasureHuntResult result in Results)
        {
            result.Reset();
        }
        int cost = ConstDataUtil.GetIVariable(243);
        InvestigateLable.UpdateText(cost.ToString());
        // ShowInvestigateTime moves the label to x = 5 when it hides the icon; this restores the
        // price layout.
        InvestigateLable.transform.localPosition = new Vector3(20f, 0f, 0f);

        NGUITools.SetActive(InvestigateBtnGoldIcon.gameObject, true);
        NGUITools.SetActive(InvestigateBtn.gameObject, true);
    }
    /// <summary>
    /// Sets the three door targets and turns each button's BoxCollider into a Rect centred on the
    /// button's local position. Example: a button at (100, 50) with an 80 x 60 box gives Rect(60,
    /// 20, 80, 60). Buttons without a BoxCollider add no rect.
    /// </summary>
    private void CreateInstnaceBtnRect()
    {
        InstanceDoorPos = new Vector3[3];
        InstanceDoorPos[0].Set(-328f, -25f, 0f);
        InstanceDoorPos[1].Set(7f, 40f, 0f);
        InstanceDoorPos[2].Set(328f, -32f, 0f);

        m_InstaceBtnRectList = new List<Rect>();
        foreach (UIButton button in InstanceBtns)
        {
            BoxCollider box = button.GetComponent<BoxCollider>(); 
            if (box)
            {
                float x = button.transform.localPosition.x - box.size.x/2;
                float y = button.transform.localPosition.y - box.size.y/2;

                m_InstaceBtnRectList.Add(new Rect(x, y, box.size.x, box.size.y));
            }
        }
    }
    /// <summary>
    /// Unsubscribes from player data changes and removes a rabbit still in flight, showing again
    /// the first grid rabbit that PlayRabbitAnimation hid. Then it clears all round state,
    /// including the static animation flag.
    /// </summary>
    protected override void OnHideLater()
    {
        ModuleBase<PlayerDataModule>.Instance.OnPlayerDataChanged -= UpdatePlayerInfoUI;

        if (m_AnimationRabbitObject)
        {
            Destroy(m_AnimationRabbitObject);
            NGUITools.SetActive(RabbitGrid.transform.GetChild(0).gameObject, true);
        }

        m_bIsShow = false;
        m_bHaveInvestigate = false;
        m_bHaveGetItem = false;
        m_bShowShiftFx = false;
        ms_bPlayRabbitAnimation = false;
        m_iChooseIndex = -1;
    }
    
    /// <summary>
    /// After a completed pickup, a door click only resets the board. With no points it offers a
    /// refill, and a full bag or card box stops it. Otherwise the door index comes from the button
    /// name and the rabbit flight starts; when the flight ends, the get-item request is sent.
    /// </summary>
    private void InstanceButtonClickHandler(GameObject go)
    {
        if (m_bShowShiftFx || ms_bPlayRabbitAnimation) return;
        if (m_bHaveGetItem)
        {
            ResetInitial();
            return;
        }
        else if (m_iClientTreasurePoint <= 0)
        {
            ShowBuyPoint();
            return;
        }
        else if (IsBagCardFull(true, true)) return;

        m_iChooseIndex = -1;
        // InstanceButton0 maps to 0, InstanceButton1 to 1, and any other name to 2.
        if (go.name == "InstanceButton0")
        {
            m_iChooseIndex = 0;
        }
        else if (go.name == "InstanceButton1")
        {
            m_iChooseIndex = 1;
        }
        else
        {
            m_iChooseIndex = 2;
        }
        if (m_iChooseIndex == -1) return;

        PlayRabbitAnimation();
        NGUITools.SetActive(InvestigateBtn.gameObject, false);
    }   
    /// <summary>
    /// Used as a tween finish callback: UITweener.current is the tweener whose callback is running,
    /// and its object gets hidden.
    /// </summary>
    public void EffectEnd()
    {
        NGUITools.SetActive(UITweener.current.transform.gameObject, false);
    }

    /// <summary>
    /// Needs gold of at least the constant 243 price; the server reply goes to
    /// TreasureInvestigateResponse.
    /// </summary>
    private void InvestigateBtnClickHandler(GameObject go)
    {
        if (m_bShowShiftFx || m_bHaveInvestigate) return;

        if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold < ConstDataUtil.GetIVariable(243))
        {
            DNMTools.ShowMessage(1554);
            return;
        }

        TreasureInvestigateReq t = new TreasureInvestigateReq();
        Singleton<GameServerService>.Instance.SendCommand(t, TreasureInvestigateResponse);
    }
    /// <summary>
    /// Lets the player skip the reveal. ResetInitial clears m_bShowShiftFx, so the later
    /// OnShiftFxFinishHandler call returns early.
    /// </summary>
    private void BackgroundClickHandler(GameObject go)
    {
        if (m_bShowShiftFx) ResetInitial();
    }

    /// <summary>
    /// Hides the glitter effect before opening the tip popup; OnShow switches it on again.
    /// </summary>
    private void TipBtnClickHandler(GameObject source)
    {
        if (m_bShowShiftFx || m_bHaveInvestigate) return;
        SwitchUIFx(false);
        Singleton<UIManager>.Instance.Popup(UIName.TreasureHuntTip, null, true);
    }
    
    public void SwitchUIFx(bool b)
    {
        NGUITools.SetActive(Treasure_glitter_Fx.gameObject, b);
    }
    
    //更新时间
    private void UpdateRemainTime()
    {
        // The next point is due at m_iServerLastUpdateTime + (diffPoint + 1) * m_iRecoverInterval.
        // Example: a server value of 3 updated at 1000, an interval of 300 and a client value of 4
        // give diffPoint 1 and a due time of 1600, so at 1450 the label shows 02:30. Once the due
        // time passes, the client value goes up by one and the grid grows. At the cap the label
        // shows 00:00.
        int iMinute = 0;
        int iSecond = 0;
        if (m_iClientTreasurePoint < m_iMaxTreaurePoint &&
            m_bTreasureStatusCheckResponse)
        {
            int diffPoint = m_iClientTreasurePoint - m_iServerTreasurePoint;
            int recoverTime = m_iServerLastUpdateTime + (diffPoint + 1) * m_iRecoverInterval;

            int diffTime = recoverTime - ServerTime.UnixTimeStamp;
            iMinute = diffTime / 60;
            iSecond = diffTime % 60;

            if (diffTime < 0)
            {
                m_iClientTreasurePoint++;
                PointLabel.UpdateText(m_iClientTreasurePoint, m_iMaxTreaurePoint);
                UpdateRabbitGrid();
            }
        }
        ResidualTimeLabel.text = string.Format("{0:00}:{1:00}", iMinute, iSecond);
    }
    /// <summary>
    /// While an investigation is pending, this shows its cooldown. Once m_iRecoverInterval seconds
    /// have passed since the investigation, ResetInitial discards the shown results.
    /// </summary>
    private void UpdateInvestigateTime()
    {
        if (m_bHaveInvestigate)
        {
            if (ServerTime.UnixTimeStamp > m_iLastTreasureInvestigateTime + m_iRecoverInterval)
            {
                ResetInitial();
            }
            else 
            {
                ShowInvestigateTime();
            }
        }
    }
    /// <summary>
    /// Acts only while time remains: it hides the gold icon and shows text 854 followed by mm:ss.
    /// Example: 125 seconds left gives 02:05.
    /// </summary>
    private void ShowInvestigateTime()
    {
        int diffTime = (m_iLastTreasureInvestigateTime + m_iRecoverInterval) - ServerTime.UnixTimeStamp;
        if (diffTime > 0)
        {
            NGUITools.SetActive(InvestigateBtnGoldIcon.gameObject, false);
            int iMinute = diffTime / 60;
            int iSecond = diffTime % 60;

            InvestigateLable.Text = ConstDataUtil.GetUIText(854) + string.Format(" {0:00}:{1:00}", iMinute, iSecond);
            InvestigateLable.transform.localPosition = new Vector3(5f, 0f, 0f);
        }
    }

    /// <summary>
    /// Opens a gold store prompt built from constants 244 and 241 and the current point count; the
    /// answer goes to TreasurePiointMessageHandler.
    /// </summary>
    private void ShowBuyPoint()
    {
        int getPoint = ConstDataUtil.GetIVariable(244);
        string content = ConstDataUtil.GetUIText(856, m_iClientTreasurePoint, ConstDataUtil.GetIVariable(241));
        DNMTools.ShowStoreMessage("title", ConstDataUtil.GetUIText(855), content, CoinType.Gold, getPoint, TreasurePiointMessageHandler);
    }
    /// <summary>
    /// On confirm, sends a consume request of type 7 with no callback. The shown points refresh
    /// when UpdatePlayerInfoUI next runs, for example through the OnPlayerDataChanged subscription.
    /// </summary>
    private void TreasurePiointMessageHandler(bool isSubmit)
    {
        if (isSubmit)
        {
            DivinaMProtocol.Consume.ConsumeReq t = new DivinaMProtocol.Consume.ConsumeReq();
            t.type = 7;
            Singleton<GameServerService>.Instance.SendCommand(t, null);
        }
    }
    //寻宝查询响应
    public void TreasureStatusCheckResponse(ServerServiceEvent evt)
    {
        // A missing reward, or a reward not yet received, resets the board. success_ItemCanGet
        // restores a pending investigation; the flag is set before ShowResultItem, so no reveal
        // effect plays. Any other positive code shows its message. After every typed reply,
        // UpdateRemainTime is unblocked and the points are recomputed.
        if (evt.data != null && evt.data is TreasureStatusCheckRes)
        {
            TreasureStatusCheckRes res = evt.data as TreasureStatusCheckRes;
            if (res.m_rewardItem == null || res.iResultValue == Response_Result.err_RewardItem_NoReceive)
            {
                ResetInitial();
                m_bHaveInvestigate = false;
            }
            else if (res.iResultValue == Response_Result.success_ItemCanGet)
            {
                ShowInvestigateTime();
                m_bHaveInvestigate = true;
                ShowResultItem(res.m_rewardItem);
            }
            else if (res.iResultValue > 0)
            {
                string content = ConstDataUtil.GetMessage((int)res.iResultValue);
                DNMTools.ShowMessage(new MessageBoxShower(content), false);
            }
            m_bTreasureStatusCheckResponse = true;
            UpdatePlayerInfoUI();
        }
    }
    //寻宝响应
    public void TreasureInvestigateResponse(ServerServiceEvent evt)
    {
        if (evt.data != null && evt.data is TreasureInvestigateRes)
        {
            // On success the results are shown before m_bHaveInvestigate becomes true, so
            // ShowResultItem plays the reveal effect. The timestamp is kept here and in local data
            // for the cooldown.
            m_bHaveInvestigate = false;
            TreasureInvestigateRes res = evt.data as TreasureInvestigateRes;
            if (res.iResultValue == Response_Result.success_Investigate)
            {
                ShowInvestigateTime();
                ShowResultItem(res.m_rewardItem);
                m_bHaveInvestigate = true;
                m_iLastTreasureInvestigateTime = ServerTime.UnixTimeStamp;
                ModuleBase<PlayerDataModule>.Instance.LocalData.LastTreasureInvestigateTime = m_iLastTreasureInvestigateTime;
            }
            else
            {
                string content = ConstDataUtil.GetMessage((int)res.iResultValue);
                DNMTools.ShowMessage(new MessageBoxShower(content), false);
            }
        }
    }
    //获取物品
    public void TreasureGetItemResonse(ServerServiceEvent evt)
    {
        // A successful pickup sets m_bHaveGetItem, so the next door click resets the board. It
        // also hides the investigate button and runs the shift animation. The effect plays only if
        // no investigation was pending at the call. m_bHaveInvestigate is cleared afterwards, so
        // OnShiftFxFinishHandler then resets the board.
        if (evt.data != null && evt.data is TreasureGetItemRes)
        {
            m_bHaveGetItem = false;
            TreasureGetItemRes res = evt.data as TreasureGetItemRes;
            if (res.iResultValue == Response_Result.success_GetItem)
            {
                m_bHaveGetItem = true;
                NGUITools.SetActive(InvestigateBtn.gameObject, false);
                ShowResultItem(res.m_rewardItem, true);
                m_bHaveInvestigate = false;
            }
            else
            {
                string content = ConstDataUtil.GetMessage((int)res.iResultValue);
                DNMTools.ShowMessage(new MessageBoxShower(content), false);
            }
        }
    }
    /// <summary>
    /// Disables all doors and fills the three slots from the reward's numbered fields. bPlayFx is
    /// !m_bHaveInvestigate at call time, and the slot matching m_iChooseIndex is marked chosen.
    /// With bPlayAni, the chosen slot moves at once while the others wait 2 s. A TweenNull lasting
    /// 4 s (duration plus delay) then calls OnShiftFxFinishHandler.
    /// </summary>
    private void ShowResultItem(DivinaMProtocol.Common.TreasureRewardData rewardItem, bool bPlayAni = false)
    {
        foreach (UIButton button in InstanceBtns)
        {
            button.isEnabled = false;
        }
        // The three slot calls below need at least three results; with fewer, only the doors are
        // disabled.
        if (Results.Length < 3) return;
        Results[0].ShowResult(rewardItem.rewardItemType1, rewardItem.rewardItem1, rewardItem.rewardItemNum1, !m_bHaveInvestigate, m_iChooseIndex == 0);
        Results[1].ShowResult(rewardItem.rewardItemType2, rewardItem.rewardItem2, rewardItem.rewardItemNum2, !m_bHaveInvestigate, m_iChooseIndex == 1);
        Results[2].ShowResult(rewardItem.rewardItemType3, rewardItem.rewardItem3, rewardItem.rewardItemNum3, !m_bHaveInvestigate, m_iChooseIndex == 2);

        if (bPlayAni)
        {
            m_bShowShiftFx = true;
            float duration = 2f;
            float delay = 2f;
            for (int i = 0; i < Results.Length; i++)
            {
                if (m_iChooseIndex == i)
                {
                    Results[i].ShowAnimation(duration, 0f);
                }
                else
                {
                    Results[i].ShowAnimation(duration ,delay);
                }
            }
            TweenNull tweenNull = base.gameObject.GetComponent<TweenNull>();
            if (tweenNull == null)
            {
                tweenNull = base.gameObject.AddComponent<TweenNull>();
            }
            tweenNull.duration = duration + delay;
            tweenNull.ResetToBeginning();
            tweenNull.PlayForward();
            EventDelegate.Set(tweenNull.onFinished, OnShiftFxFinishHandler);
        }
    }
    /// <summary>
    /// Recomputes points from the server snapshot plus the whole intervals elapsed, capped at the
    /// maximum. Example: a server value of 2 updated 700 s ago with an interval of 300 gives 2 + 2
    /// = 4; a cap of 5 leaves it at 4.
    /// </summary>
    public void UpdatePlayerInfoUI()
    {
        m_iServerTreasurePoint = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.TreasurePoint;
        m_iServerLastUpdateTime = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.TreasureUpdateTime;
        m_iClientTreasurePoint = m_iServerTreasurePoint  + (ServerTime.UnixTimeStamp - m_iServerLastUpdateTime) / m_iRecoverInterval;
        if (m_iClientTreasurePoint > m_iMaxTreaurePoint)
        {
            m_iClientTreasurePoint = m_iMaxTreaurePoint;
        }
        UpdateRabbitGrid();
        PointLabel.UpdateText(m_iClientTreasurePoint, m_iMaxTreaurePoint);
    }

    //结果被选中(只发送选择)
    public void ChooseInvestigateResult(GameObject go)
    {
        // The slot index is found by matching the clicked object against each slot. The bag or
        // card check follows the slot's reward kind, and the request carries that slot's reward ID
        // and count.
        if (m_bShowShiftFx) return;
        else if (m_iClientTreasurePoint <= 0)
        {
            ShowBuyPoint();
            return;
        }

        TreasureHuntResult result = go.GetComponentInChildren<TreasureHuntResult>();
        if (result != null)
        {
            m_iChooseIndex = -1;
            for (int i = 0; i < Results.Length; i++)
            {
                if (go.Equals(Results[i].ResultObj))
                {
                    m_iChooseIndex = i;
                }
            }
            if (m_iChooseIndex >= 0)
            {
                if (IsBagCardFull(result.IsItem(), result.IsCard())) return;

                TreasureGetItemReq t = new TreasureGetItemReq();
                t.m_rewardItemID = result.ID;
                t.m_rewardItemNum = result.Num;
                Singleton<GameServerService>.Instance.SendCommand(t, TreasureGetItemResonse);
            }
        }
    }
    /// <summary>
    /// Runs when the reveal TweenNull finishes. It returns early if a background click already
    /// reset the board, and otherwise resets unless an investigation is pending.
    /// </summary>
    public void OnShiftFxFinishHandler()
    {
        if (!m_bShowShiftFx) return;
        m_bShowShiftFx = false;

        if (!m_bHaveInvestigate)
        {
            ResetInitial();
        }
    }
    //兔子显示
    private void UpdateRabbitGrid()
    {
        // Keeps one rabbit per point in the grid. Example: 5 points with 3 children adds 2; 2
        // points with 3 children destroys child 0. Destroy takes effect at the end of the frame,
        // so child indexes stay stable during the loop. repositionNow asks the grid to lay the
        // children out again.
        if (prefabRabbit != null && RabbitGrid != null && m_iClientTreasurePoint >= 0)
        {
            int offset = m_iClientTreasurePoint - RabbitGrid.transform.childCount;
            if (offset > 0)
            {
                for (int i = 0; i < offset; i++)
                {
                    NGUITools.AddChild(RabbitGrid.gameObject, prefabRabbit);
                }
                RabbitGrid.repositionNow = true;
            }
            else if (offset < 0)
            {
                offset = -offset;
                for (int i = 0; i < offset; i++)
                {
                    Transform tSub = RabbitGrid.transform.GetChild(i);
                    Destroy(tSub.gameObject);
                }
                RabbitGrid.repositionNow = true;
            }
        }
    }

    //移动检查（拖拽）
    //1.获取拖动到的按钮，
    //2.按钮做成拖动悬浮态
    //3.去掉上一个按钮的悬浮态
    public void RabbitHover(ref Vector3 localposition)
    {
        // Ignored while results are shown or pending. Finds the first door rect containing the
        // position. If a door was recorded and the position left it, that door goes back to
        // Normal; Hover is set only when no door was recorded before. The found index, or -1, is
        // kept for the next call.
        if (m_bShowShiftFx || m_bHaveGetItem || m_bHaveInvestigate)
        {
            return;
        }

        int index = -1;
        for (int i = 0; i < m_InstaceBtnRectList.Count; i++)
        {
            if (m_InstaceBtnRectList[i].Contains(localposition))
            {
                index = i;
                break;
            }
        }

        if (m_iRabbitDragOver >= 0)
        {
            if (index != m_iRabbitDragOver)
            {
                InstanceBtns[m_iRabbitDragOver].SetState(UIButtonColor.State.Normal, true);
            }
        }
        else if (index >= 0)
        {
            InstanceBtns[index].SetState(UIButtonColor.State.Hover, true);
        }

        m_iRabbitDragOver = index;
    }
    /// <summary>
    /// Hides the investigate button when the dragged rabbit is released.
    /// </summary>
    public void RabbitDropRelease()
    {
        NGUITools.SetActive(InvestigateBtn.gameObject, false);
    }
    /// <summary>
    /// Checks bag and card space, accepts indexes 0 to 2, and goes straight to the get-item step
    /// without the flight animation.
    /// </summary>
    public void RabbitHunt(int iChoosed)
    {
        if (IsBagCardFull(true,true)) return;
        if (iChoosed >= 0 && iChoosed < 3)
        {
            m_iChooseIndex = iChoosed;
           
            RabbitAnimationFinish_SendGetItemReq();
        }
    }
    
    /// <summary>
    /// Hides the first grid rabbit and spawns a flying copy at a fixed start point, pointing its
    /// TweenX and TweenY at the chosen door. When the Y tween finishes,
    /// RabbitAnimationFinish_SendGetItemReq runs. m_iChooseIndex must already be 0 to 2.
    /// </summary>
    protected void PlayRabbitAnimation()
    {
        ms_bPlayRabbitAnimation = true;
        NGUITools.SetActive(RabbitGrid.transform.GetChild(0).gameObject, false);

       
        Vector3 AnimationPos = new Vector3(-172f, -270f, 0f);
        m_AnimationRabbitObject = NGUITools.AddChild(container, prefabRabbitAni);
        m_AnimationRabbitObject.transform.localPosition = AnimationPos;

        TweenX animationX = m_AnimationRabbitObject.GetComponent<TweenX>();
        if (animationX)
        {
            animationX.from = AnimationPos.x;
            animationX.to = InstanceDoorPos[m_iChooseIndex].x;
        }
        TweenY animationY = m_AnimationRabbitObject.GetComponent<TweenY>();
        if (animationY)
        {
            animationY.from = AnimationPos.y;
            animationY.to = InstanceDoorPos[m_iChooseIndex].y;
        }
        EventDelegate.Set(animationY.onFinished, RabbitAnimationFinish_SendGetItemReq);
    }
    /// <summary>
    /// Clears the in-flight state and plays the door's scale tween. If no investigation is pending,
    /// it asks for the reward with ID index + 1, so door 0 sends 1.
    /// </summary>
    protected void RabbitAnimationFinish_SendGetItemReq()
    {
        ms_bPlayRabbitAnimation = false;
        if (m_AnimationRabbitObject) Destroy(m_AnimationRabbitObject);
        m_AnimationRabbitObject = null;

        if (m_iChooseIndex < 0 || m_iChooseIndex > 2) return;

        TweenScale tweenScale = InstanceBtns[m_iChooseIndex].gameObject.GetComponentInChildren<TweenScale>();
        if (tweenScale != null)
        {
            tweenScale.ResetToBeginning();
            tweenScale.PlayForward();
        }
        if (m_bHaveInvestigate == false)
        {
            TreasureGetItemReq t = new TreasureGetItemReq();
            t.m_rewardItemID = m_iChooseIndex + 1;
            Singleton<GameServerService>.Instance.SendCommand(t, TreasureGetItemResonse);
        }
    }

    /// <summary>
    /// Checks the item bag first, then the card box; the first full one shows its message and makes
    /// this return true.
    /// </summary>
    protected bool IsBagCardFull(bool CheckItem, bool bCheckCard)
    {
        if (CheckItem && ModuleBase<ItemModule>.Instance.IsFull)
        {
            DNMTools.ShowItemFullMessage();
            return true;
        }
        if (bCheckCard && ModuleBase<CardModule>.Instance.IsFull)
        {
            DNMTools.ShowCardFullMessage();
            return true;
        }
        return false;
    }

}

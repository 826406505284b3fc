/*
 * Drives the assist battle screen: a grid of the player's assist battles, details for the selected
 * battle, five spirit sprites and the challenge, help and give-up buttons. AssistModule holds the
 * battle list and spirit state, and PlayerDataModule supplies the kill count and points. Show asks
 * the module to refresh the list before the base show runs, and CheckCreated waits for that
 * refresh while any activity is active. OnShow and Recreate only set isUpdate. Update then
 * rebuilds the grid on the next frame, selects the first battle and fills in its details, while
 * the spirit display is refreshed every frame.
 */
using System;
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Consume;

public class AssistBattleUIController : UIViewContainer
{
    public override string Title
    {
        get { return ConstDataUtil.GetUIText(548); }
    }

    public GameObject uiGrid;
    public GameObject listViewItemPrefab;
    public GameObject GroupMiddle;
    public GameObject GroupDown;
    public GameObject GroupEmptyMessage;
    public UIProgressBar remainHPProgressBar;
    public UILabel labelLevel ;
    public UILabel labelRemainHP ;
    public UILabel labelName;
    public Actor3DLoader actorLoader;
    public DNMButton btnChallenge;
    public DNMButton helpButton;
    public UILabel labelPoint;
    public DNMButton btnGiveUp;
    public UILabel labelGiveUp;
    public UILabel labelRecorverCountDown;
    public UILabel labelDefeatCount;

    public UIView uiSelectSpirit;
    public UISprite SpriteSpirit1;
    public UISprite SpriteSpirit2;
    public UISprite SpriteSpirit3;
    public UISprite SpriteSpirit4;
    public UISprite SpriteSpirit5;

    /// <summary>
    /// Set by OnShow and Recreate to ask Update to rebuild the list. Update clears it only after a
    /// non-empty list has been built.
    /// </summary>
    protected bool isUpdate;
    /// <summary>
    /// The battle whose details are shown; reset on every rebuild and passed to the spirit
    /// selection popup on challenge.
    /// </summary>
    AssistBattle currentBattle = null;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(btnChallenge.gameObject).onClick += OnChallenge;
        UIEventListener.Get(helpButton.gameObject).onClick += OnHelpClick;
        UIEventListener.Get(btnGiveUp.gameObject).onClick += OnGiveUpClick;
        
        // The spirit selection view starts hidden and is only activated by OnChallenge.
        NGUITools.SetActive(uiSelectSpirit.gameObject, false);
    }

    public override void Show(object data = null, System.Action<UIView> callback = null, bool useTransition = true)
    {
        // Requests the refresh before base.Show so that CheckCreated can see
        // IsAssistBattleListUpdated.
        ModuleBase<AssistModule>.Instance.UpdateAssistBattleList();
        base.Show(data, callback, useTransition);
    }

    public override bool CheckCreated()
    {
        // With no active activity there is nothing to wait for, so the view counts as created at
        // once.
        if (ModuleBase<AssistModule>.Instance.IsAnyActiveActivity())
        {
            return base.CheckCreated() && ModuleBase<AssistModule>.Instance.IsAssistBattleListUpdated;
        }
        else
        {
            return true;
        }
    }

    protected override void OnShow(object info)
    {
        // Stale battles are removed before the empty check, so a list holding only such entries
        // shows the empty message.
        ModuleBase<AssistModule>.Instance.RemoveInvalidAssistBattle();

        if ( ModuleBase<AssistModule>.Instance.AssistBattleList == null ||
            ModuleBase<AssistModule>.Instance.AssistBattleList.Count <= 0 )
        {
            NGUITools.SetActive(GroupMiddle, false);
            NGUITools.SetActive(GroupDown, false);
            NGUITools.SetActive(GroupEmptyMessage, true);
        }
        else
        {
            NGUITools.SetActive(GroupMiddle, true);
            NGUITools.SetActive(GroupDown, true);
            NGUITools.SetActive(GroupEmptyMessage, false);
        }

        isUpdate = true;

        // Paired with the unsubscribe in OnHide. Without it, each new show would add another
        // Recreate handler to the module.
        ModuleBase<AssistModule>.Instance.OnListChanged += Recreate;
    }

    protected override void OnHide()
    {
        ModuleBase<AssistModule>.Instance.OnListChanged -= Recreate;
    }

    protected override void OnHideLater()
    {

    }

    protected override void OnReset()
    { }

    protected override void OnShowLater()
    { }

    /// <summary>
    /// Called when the module reports a list change. It repeats the group toggling from OnShow and
    /// marks the grid for rebuilding on the next Update.
    /// </summary>
    void Recreate()
    {
        if (ModuleBase<AssistModule>.Instance.AssistBattleList == null ||
         ModuleBase<AssistModule>.Instance.AssistBattleList.Count <= 0)
        {
            NGUITools.SetActive(GroupMiddle, false);
            NGUITools.SetActive(GroupDown, false);
            NGUITools.SetActive(GroupEmptyMessage, true);
        }
        else
        {
            NGUITools.SetActive(GroupMiddle, true);
            NGUITools.SetActive(GroupDown, true);
            NGUITools.SetActive(GroupEmptyMessage, false);
        }

        this.isUpdate = true;
    }


    protected virtual void Update()
    {
        UpdateSpirit();

        if (this.isUpdate)
        {
            // Labels are refreshed only while isUpdate is set. With an empty list the early return
            // leaves isUpdate true, so these labels keep refreshing each frame until battles
            // arrive.
            this.labelDefeatCount.text = ConstDataUtil.GetUIText(932, ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationKilled.ToString());
            this.labelPoint.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.CoordinationPoint.ToString();
            if (ModuleBase<AssistModule>.Instance.AssistBattleList == null || ModuleBase<AssistModule>.Instance.AssistBattleList.Count <= 0)
            {
                btnChallenge.isEnabled = false;
                return;
            }
            btnChallenge.isEnabled = true;
            this.CreateAssistBattleList();
            this.isUpdate = false;
        }
    }

    void CreateAssistBattleList()
    {
        if (uiGrid == null)
        {
            return;
        }

        // Old rows are destroyed and the selection is dropped before rebuilding, so no row or
        // selection is left from the previous list.
        UIHelper.DestroyChild(uiGrid);
        currentBattle = null;

        if (ModuleBase<AssistModule>.Instance.AssistBattleList == null  || ModuleBase<AssistModule>.Instance.AssistBattleList.Count == 0)
        {
            return;
        }

        foreach (AssistBattle listViewData in ModuleBase<AssistModule>.Instance.AssistBattleList)
        {
            // The first battle in list order becomes the default selection.
            if (currentBattle == null)
            {
                currentBattle = listViewData;
            }

            GameObject listViewItemObject = NGUITools.AddChild(uiGrid, this.listViewItemPrefab);
            AssistBattleListViewItem itemRenderer = listViewItemObject.GetComponent<AssistBattleListViewItem>();
            if (itemRenderer != null)
            {
                itemRenderer.SetData(listViewData);
            }
        }

        // Fills in the detail panel for the default selection. It does nothing if no battle was
        // set.
        this.AssistBattleListItemClickEvent(currentBattle);

        UIGrid uiGridComponent = this.uiGrid.GetComponent<UIGrid>();
        // Lets NGUI lay out the newly added children.
        uiGridComponent.repositionNow = true;
        
    }

    public void AssistBattleListItemClickEvent(object info)
    {
        // A non-AssistBattle argument is ignored, leaving the current selection and panel
        // unchanged.
        AssistBattle battle = info as AssistBattle;
        if (battle == null)
        {
            return;
        }

        this.currentBattle = battle;

        // The help button is shown only for battles that have not already requested help. The
        // remaining-HP check below can still hide it.
        if (!currentBattle.m_RequiredHelp)
            helpButton.gameObject.SetActive(true);
        else
            helpButton.gameObject.SetActive(false);

        if (currentBattle.m_IamOwner)
        {
            this.btnGiveUp.isEnabled = true;
            this.labelGiveUp.color = new Color(1, 1, 1, 1);
        }
        else
        {
            this.btnGiveUp.isEnabled = false;
            this.labelGiveUp.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }

        // A defeated battle (HP 0 or less) hides all three action buttons. The else branch
        // restores give-up and challenge but leaves the help button as set above.
        if (currentBattle.m_RemainHP <= 0)
        {
            NGUITools.SetActive(btnGiveUp.gameObject, false);
            NGUITools.SetActive(btnChallenge.gameObject, false);
            NGUITools.SetActive(helpButton.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(btnGiveUp.gameObject, true);
            NGUITools.SetActive(btnChallenge.gameObject, true);
        }

        AssistActivityData activityData = ModuleBase<AssistModule>.Instance.FindAssistActivity(currentBattle.m_ID);

        // Without activity or monster data the name, level, HP and model keep the values of the
        // previous selection.
        if (activityData == null)
        {
            return;
        }


        MOB_DATA mobData = ConstDataUtil.GetRowData<MOB_DATA>(ConstDataTables.MOB_DATA, ConstDataUtil.FullToHalf(activityData.m_iBossID));

        if (mobData == null)
        {
            return;
        }
        
        this.labelName.text = ConstDataUtil.GetMobName(activityData.m_iBossID);

        labelLevel.text = ConstDataUtil.GetUIText(581, currentBattle.m_Level);

        // Maximum HP is scaled from the base monster HP by the activity's max HP, HP curve, battle
        // level and max level. For example, 300 remaining of 1200 gives a bar value of 0.25.
        int maxHP = ModuleBase<AssistModule>.Instance.CalculateMobData(mobData.n_HP, activityData.m_iMaxHP, activityData.m_fHPCurve, currentBattle.m_Level, activityData.m_iMaxLevel);

        labelRemainHP.text = string.Format("{0}/{1}", currentBattle.m_RemainHP, maxHP);
        remainHPProgressBar.value = (float)battle.m_RemainHP / (float)maxHP;

        // The model loads asynchronously; LoadActorEndHandler finishes the setup.
        actorLoader.Load(mobData, LoadActorEndHandler);
    }

    protected void LoadActorEndHandler(Actor3DLoader target)
    {
        actorLoader.CurrentAnimate = ActorAnimation.RDY;
        if (actorLoader.Content != null)
        {
            Vector3 angles = actorLoader.Content.transform.localEulerAngles;
            // Turns the loaded model to a fixed 160° yaw so that it faces the camera in the same
            // way for every boss.
            angles.y = 160.0f;
            actorLoader.Content.transform.localEulerAngles = angles;
        }
    }

    void OnChallenge(GameObject go)
    {  
        // With at least one spirit the selection popup opens for the current battle. Otherwise the
        // player is offered a diamond purchase to refill spirits.
        if (ModuleBase<AssistModule>.Instance.AssistSpirit > 0)
        {
            NGUITools.SetActive(uiSelectSpirit.gameObject, true);
            Singleton<UIManager>.Instance.Popup(uiSelectSpirit, currentBattle);
        }
        else
        {
            DNMTools.ShowStoreMessage("title", ConstDataUtil.GetUIText(855), ModuleBase<AssistModule>.Instance.PurchaseSpiritUIMessage, CoinType.Diamond, ModuleBase<AssistModule>.Instance.PriceForRecoverySpirit, CoordinationSpiritMessageHandler);
        }
    }

    void CoordinationSpiritMessageHandler(bool submit)
    {
        if (submit)
        {
            // The refill is only sent as a consume request here. The spirit count itself is read
            // back from AssistModule on later frames.
            ConsumeReq req = new ConsumeReq();
            req.type = (byte)ConsumeReq.ConsumptionType.REFILL_COORDINATION_SPIRIT;

            Singleton<GameServerService>.Instance.SendCommand(req);            
        }
    }

    void OnHelpClick(GameObject btn)
    {
        // An empty help list shows message 1080 with the RAID_LV variable instead of opening the
        // help page.
        if (ModuleBase<SocialModule>.Instance.AssistHelpList.Count == 0)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(1080, ConstDataUtil.GetIVariable("RAID_LV", (int)25)));
        }
        else
        {
            Singleton<UIManager>.Instance.OpenNextPage(UIName.AssistBattle_Help);
        }
    }

    void OnGiveUpClick(GameObject go)
    {
        // Give-up only happens through ConfirmGiveUp after the player confirms this dialog.
        DNMTools.ShowMessage(ConstDataUtil.GetUIText(1081), ConstDataUtil.GetUIText(955), ConfirmGiveUp, ConstDataUtil.GetUIText(956), null);
    }

    void ConfirmGiveUp(GameObject go)
    {
        ModuleBase<AssistModule>.Instance.GiveUp();
    }

    void OnConfirmAssistBattleIsNull(GameObject go)
    {
        Singleton<UIManager>.Instance.OpenHomePage();
    }

    void UpdateSpirit()
    {
        // RecorverSpiritTime is read as seconds, so 125 gives a 2 min 5 s countdown. Zero hides
        // the label.
        TimeSpan leftRecv = new TimeSpan(0, 0, ModuleBase<AssistModule>.Instance.RecorverSpiritTime);
        if (leftRecv.TotalSeconds == 0)
        {
            NGUITools.SetActive(this.labelRecorverCountDown.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(this.labelRecorverCountDown.gameObject, true);
            this.labelRecorverCountDown.text = ConstDataUtil.GetUIText(933, DNMTools.ConvertRecoverToString(leftRecv));
        }

        // Lights the first N sprites at 0.5 gray and dims the rest to 0.25. For example, 3 spirits
        // gives sprites 1–3 at 0.5 and 4–5 at 0.25. Values outside 0 to 5 leave the colors as they
        // were.
        if (ModuleBase<AssistModule>.Instance.AssistSpirit == 0)
        {
            this.SpriteSpirit1.color = new Color(0.25f, 0.25f, 0.25f, 1);
            this.SpriteSpirit2.color = new Color(0.25f, 0.25f, 0.25f, 1);
            this.SpriteSpirit3.color = new Color(0.25f, 0.25f, 0.25f, 1);
            this.SpriteSpirit4.color = new Color(0.25f, 0.25f, 0.25f, 1);
            this.SpriteSpirit5.color = new Color(0.25f, 0.25f, 0.25f, 1);
        }
        else if (ModuleBase<AssistModule>.Instance.AssistSpirit == 1)
        {
            this.SpriteSpirit1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit2.color = new Color(0.25f, 0.25f, 0.25f, 1);
            this.SpriteSpirit3.color = new Color(0.25f, 0.25f, 0.25f, 1);
            this.SpriteSpirit4.color = new Color(0.25f, 0.25f, 0.25f, 1);
            this.SpriteSpirit5.color = new Color(0.25f, 0.25f, 0.25f, 1);
        }
        else if (ModuleBase<AssistModule>.Instance.AssistSpirit == 2)
        {
            this.SpriteSpirit1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit2.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit3.color = new Color(0.25f, 0.25f, 0.25f, 1);
            this.SpriteSpirit4.color = new Color(0.25f, 0.25f, 0.25f, 1);
            this.SpriteSpirit5.color = new Color(0.25f, 0.25f, 0.25f, 1);
        }
        else if (ModuleBase<AssistModule>.Instance.AssistSpirit == 3)
        {
            this.SpriteSpirit1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit2.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit3.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit4.color = new Color(0.25f, 0.25f, 0.25f, 1);
            this.SpriteSpirit5.color = new Color(0.25f, 0.25f, 0.25f, 1);
        }
        else if (ModuleBase<AssistModule>.Instance.AssistSpirit == 4)
        {
            this.SpriteSpirit1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit2.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit3.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit4.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit5.color = new Color(0.25f, 0.25f, 0.25f, 1);
        }
        else if (ModuleBase<AssistModule>.Instance.AssistSpirit == 5)
        {
            this.SpriteSpirit1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit2.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit3.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit4.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.SpriteSpirit5.color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
    }
}

/*
 * Shows the PVP rival list. Awake wires the start button and builds the menu once. Each OnShow
 * disables start, shows the PVP buff with its remaining minutes, and rebuilds the rival rows from
 * PVPModule.RivalList after shuffling it. A row click arrives at OnClickRival through
 * SendMessageUpwards, which stores the chosen RivalInfo, recolours every tracked row and enables
 * start. ClickStart builds a PVP BattlePrepareInfo from a party and the rival and asks
 * BattleModule to send the start request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galnevia.Common;
using DivinaMProtocol.Common;

//  对战列表主界面
public class PVPRivalListUIController : UIViewContainer
{
    public GameObject pvpMenuButtonGrid;            //  MENUGUIGrid
    public GameObject groupMenuButtonPrefab;        //  MENU_ITEM
    public GameObject rivalListGrid;                //  对战分级 GridUIGrid
    public GameObject listViewItemPrefab;           //  分级ItemPrefab
    public GameObject PVPBufferObj;                 //  PVPBufferObj
    public UILabel labelBuffName;
    public UILabel labelBuffRemainTime;             //  Buffer时间
    public UIButton btnPVPStart;                    //  PVP开始按钮

    //  保存选中的数据
    private RivalInfo rivalData;
    
    //  获取01Item的Item集合(便于对他们点击的时候进入改变颜色)
    List<PVPRivalListItem> PvPItemList = new List<PVPRivalListItem>();
    protected override void Awake()
    {
        base.Awake();
        // Awake runs once per instance, so the click handler and the menu are set up a single time
        // rather than on every show.
        UIEventListener.Get(btnPVPStart.gameObject).onClick += ClickStart;
        CreateMenuButton();            //  菜单
        
    }

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(391);
        }
    }

    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
    {
        base.Show(data, callback, useTransition);
    }

    public override bool CheckCreated()
    {
        // The view counts as created only once the rival list has arrived or new match requests
        // are not allowed.
        return base.CheckCreated() && (ModuleBase<PVPModule>.Instance.IsReceivedRivalList || !ModuleBase<PVPModule>.Instance.IsAllowRequestNewMatchList);
    }

    protected override void OnHideLater()
    {

    }

    protected override void OnHide()
    {

    }

    protected override void OnReset()
    {

    }

    protected override void OnShowLater()
    {

    }

    protected override void OnShow(object info)
    {
        // Start stays disabled until a row click supplies a rival.
        btnPVPStart.isEnabled = false;
        SetPVPBuffInfo();				// pvpBuffer
        CreateMatchList();             //  对战分级 List
    }

    //  创建MenuButton
    private void CreateMenuButton()
    {
        UIHelper.DestroyChild(pvpMenuButtonGrid);
        var listItem = NGUITools.AddChild(pvpMenuButtonGrid, groupMenuButtonPrefab).GetComponent<PVPMenuButtonItem>();
    }

    //  创建  对战分级
    private void CreateMatchList()
    {
        if (rivalListGrid == null)
        {
            return;
        }

        //  先把记录的集合清除掉,不然会清不掉
        foreach (var list in PvPItemList)
        {
            NGUITools.DestroyImmediate(list);
        }
        PvPItemList.Clear();

        Transform trans = this.rivalListGrid.transform;
        // Each pass removes child 0. NGUITools.Destroy unparents the object before destroying it,
        // so childCount falls and the loop ends.
        if (trans != null && trans.childCount != 0)
        {
            while (trans.childCount > 0)
            {
                Transform tempItem = trans.GetChild(0);

                if (tempItem != null)
                {
                    NGUITools.Destroy(tempItem.gameObject);
                }
            }
        }
     
        List<RivalInfo> RivalList = ModuleBase<PVPModule>.Instance.RivalList;
        ListExtension.Shuffle(RivalList);               //  随机顺序
        int loopIndex = 0;
        foreach (var info in  RivalList)
        {
            var listItem = NGUITools.AddChild(rivalListGrid, listViewItemPrefab).GetComponent<PVPRivalListItem>();
        
            if (listItem != null && info != null)
            {
                //  把获取的对战分级的数据初始化
                listItem.SetData(info);

                //   在这里添加建立的Item集合
                PvPItemList.Add(listItem);
                loopIndex++;
            }
            // loopIndex counts only rows that received data, and the loop stops once it reaches
            // PVP_LIST_LIMIT. For example, with a limit of 5 at most five rows are tracked. A row
            // whose info is null is still added to the grid but is not counted or tracked.
            if (loopIndex >= ConstDataUtil.GetIVariable("PVP_LIST_LIMIT"))
            {
                break;
            }
        }

        rivalListGrid.GetComponent<UIGrid>().repositionNow = true;

    }

    //  pvpBuff
    private void SetPVPBuffInfo()
    {
        int iBufferType = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.Buff;
        // A buff value of 0 means there is no buff, so the panel is hidden.
        if (iBufferType == 0)
        {
            NGUITools.SetActive(PVPBufferObj, false);
        }
        else
        {
            NGUITools.SetActive(PVPBufferObj, true);
            labelBuffName.text = ModuleBase<PVPModule>.Instance.GetPVPBuffName(iBufferType);

            // Remaining seconds are the finish time minus the server Unix time, shown in whole
            // minutes by integer division, so 150 seconds shows 2. At zero or below the text is
            // still set, but the panel is hidden.
            int remainTime = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.BuffFinishTime - ServerTime.UnixTimeStamp;
            labelBuffRemainTime.text = ConstDataUtil.GetUIText(389, (remainTime / 60).ToString());				// 以分钟显示BUFF剩余时间
            if (remainTime <= 0)
            {
                NGUITools.SetActive(PVPBufferObj, false);
            }
        }
    }

    //  对Item进行单击,保存选中的数据
    private void OnClickRival(object data)
    {
        // The as-cast yields null for anything that is not a RivalInfo, and start is then left as
        // it was.
        rivalData = data as RivalInfo;
        ChangeSelectColor();
        if (rivalData != null)
        {
            btnPVPStart.isEnabled = true;
        }
    }

    //  改变颜色
    private void ChangeSelectColor()
    {  
        //  先改变所有的Item表示未选中
        foreach (var item in PvPItemList)
        {
            // Rows whose Data equals the selected rival are highlighted, and every other row is
            // reset to the unselected colours.
            if (rivalData.Equals(item.Data))
            {
                item.ChangeColor(true);
            }
            else
            {
                item.ChangeColor(false);
            }
        }
    }
	
    //  点击进入战斗
    private void ClickStart(GameObject go)
    {
        // Without a selected rival, a PVP stage or enough challenge points, the click does nothing
        // further.
        if (rivalData == null)
        {
            return;
        }

        var stageData = ModuleBase<WorldModule>.Instance.FindStageByID(ModuleBase<PVPModule>.Instance.PVPStageID);
        if (null == stageData)
        {
            return;
        }

        // 检查挑战点数
        if (!DNMTools.CheckChallengePointBeforeClickStart()) return;

        BattlePrepareInfo battleInfo = new BattlePrepareInfo();
        // 拿取pvp两个编队
        // 如果防守编队不是空
        battleInfo.party = ModuleBase<PartyModule>.Instance.SelectedPVPParty != null ?
            ModuleBase<PartyModule>.Instance.SelectedPVPParty.Clone() : ModuleBase<PartyModule>.Instance.SelectedParty.Clone();

        battleInfo.type = BattleType.PVP;
        battleInfo.PVPUniqueID = rivalData.Identify;
        battleInfo.stage = stageData;

        // The battle info must be stored on BattleModule before the start request is sent.
        ModuleBase<BattleModule>.Instance.CurrentBattleInfo = battleInfo;
        //进入战斗读条 
        ModuleBase<BattleModule>.Instance.SendBattleStartReqToServer();
    }
}

/*
 * Drives a coroutine tutorial that takes the player from the main screen into one chapter's comic
 * stage at index 2, through friend selection and battle preparation, and into a boss battle. In
 * the battle the boss is kept alive by a buff until it turns weak, then it is stunned, lifted by
 * the player and handed to the goddess panel. Each step waits on a UI page, a click on a
 * highlighted object or a server response before going on, and any missing panel or object calls
 * Stop and ends the coroutine. The fields hold the panels and the boss whose locks are still in
 * force, so OnTerminate can undo the menu, scroll, buff and battle-UI changes for whichever are
 * still set. A finished run stores BattleEnd in the passed TutorialItem, so a later run skips at
 * once.
 */
using DivinaMProtocol;
using DivinaMProtocol.Battle;
using DnmAI;
using Galnevia.Tutorial;
using System.Collections;
using UnityEngine;

/// <summary>
/// 第四次Boss戰的教學
/// </summary>
public class FourthBattleTutorialScript : TutorialScript
{
    /// <summary>
    /// Progress values stored as ints in TutorialItem.Status; only BattleEnd is checked, to skip
    /// the tutorial on later runs.
    /// </summary>
    public enum Status
    {
        Beginner,
        BattleEnd,
    }

    /// <summary>
    /// Resources path of the mask loaded at the start; if nothing is found there, the extra goddess
    /// step with tip 511 is left out.
    /// </summary>
    private const string CUSTOM_MASK_PATH = "Tutorial/Mask/Tutorial9_1"; //指定遮罩預置物

    /// <summary>
    /// Panels are held in fields rather than locals so OnTerminate can restore the scroll and menu
    /// they disable; each is nulled once its lock is lifted or its page is left.
    /// </summary>
    private ComradeSelectUIController comradePanel;
    private MainController mainPanel;
    private SceneListController scenePanel;
    /// <summary>
    /// Boss AI whose buff must be removed on termination if the tutorial ends while this is still
    /// set.
    /// </summary>
    private DnmAIStateMachine boss;
    private BattleUIController battlePanel;
    /// <summary>
    /// Skill whose row supplies the buff added to the boss and later removed through n_EIGEN_BUFF;
    /// the same ID is used for adding and deleting so the two stay paired.
    /// </summary>
    private int undeadSkillID = 399001;
    
    protected override IEnumerator OnTutorial(System.Object data)
    {
        // Nothing starts until the main scene UI is reached and pending popups have been waited
        // out.
        yield return new WaitForTutorialUI("4Main", -1f);
        yield return new WaitForPopup();

        //區域選項按鈕
        string battleBtnName = "01";
        //要找哪一個章ID
        int areaID = 1;
        //要找哪一則漫畫
        int comicIdx = 2;

        Vector3 tipPos = new Vector3(0f, 150f, 0); //BOSS提示TIP座標
        Vector3 tipPos2 = new Vector3(0f, -250f, 0); //圖像說明TIP引導座標
        Vector3 tipPos3 = new Vector3(0f, 220f, 0); //圖像說明TIP引導座標
        Vector3 topTipPos = new Vector3(0f, 250f, 0); //頂部TIP座標
        Vector3 goddessTipPos = new Vector3(0f, -155f, 0);

        //讀取自訂遮罩
        GameObject customMask = Resources.Load<GameObject>(CUSTOM_MASK_PATH);

        //完成時略過
        TutorialItem item = data as TutorialItem;
        // Data that is null or not a TutorialItem bypasses this check, so the tutorial runs in
        // full and nothing is recorded at the end.
        if (item != null && item.Status == (int)Status.BattleEnd)
        {
            Skip();
            yield break;
        }

        //出劇情
        UIManager.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(210), false, false, false);
        yield return new WaitForDrama();

        //通過判定，章節尚未開啟則略過
        AreaItem areaItem = ModuleBase<WorldModule>.Instance.FindAreaByID(areaID);
        // LocationList[0] picks the area's first location group and comicIdx indexes its comics,
        // so with comicIdx 2 the third comic must be available; the drama above has already played
        // even when this check fails.
        if (areaItem == null || !areaItem.IsAvaiable || !areaItem.LocationList[0].LocationList[comicIdx].IsAvaiable)
        {
            Debug.LogWarning("教學失敗，指定的區域尚未開啟");
            Stop();
            yield break;
        }

        //鎖定UI操作
        TutorialManager.Instance.IsBlockUI = true;

        //是否在主畫面上
        yield return new WaitForUI(UIName.HomeBar, true);
        // If another page is open, the player must press the home button first; the click is
        // waited for, not simulated.
        if (UIManager.Instance.CurrentPage != UIName.Main)
        {
            HomeBarController homeBar = FindObjectOfType(typeof(HomeBarController)) as HomeBarController; //首頁按鈕
            if (homeBar == null)
            {
                Stop();
                yield break;
            }

            yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject, ConstDataUtil.GetTutorialTip(501));
        }

        //打開戰鬥選單
        yield return new WaitForUI(UIName.Main, true);

        mainPanel = FindObjectOfType<MainController>();
        if (mainPanel == null)
        {
            Stop();
            yield break;
        }

        GameObject battleBtn = mainPanel.Menu.gameObject.FindInChild(battleBtnName);
        if (battleBtn == null)
        {
            Stop();
            yield break;
        }

        //停止拖曳功能
        mainPanel.Menu.enabled = false;
        mainPanel.Menu.Angle = 0f; //設定為平面時才能被正常點到

        // Dragging is off only while this click is awaited and is turned back on right after;
        // OnTerminate re-enables it if the run stops in between.
        yield return new WaitForClickWithTip(battleBtn, ConstDataUtil.GetTutorialTip(502));

        mainPanel.Menu.enabled = true;

        //進入指定章區域
        UIManager.Instance.OpenNextPage(UIName.SceneList, areaItem);

        //等待關卡地圖出現
        yield return new WaitForUI(UIName.SceneList, true, -1f);

        scenePanel = FindObjectOfType<SceneListController>();
        if (scenePanel == null)
        {
            Stop();
            yield break;
        }

        //等待讀取完畢
        while (scenePanel.comicPlayer.IsLoading)
            yield return new WaitForEndOfFrame();

        //等待UI轉換結束
        yield return new WaitForTweener(scenePanel.gameObject, 300f);

        //找到指定編號的關卡區塊
        DNMComicBlock comicBlock = scenePanel.comicPlayer.FindComicBlock(comicIdx) as DNMComicBlock;
        // FindComicBlock returns a base type; the cast gives null when the block at comicIdx is
        // not a DNMComicBlock, which also stops the tutorial.
        if (comicBlock == null)
        {
            Stop();
            yield break;
        }

        //紅色星星
        ComicBlock templateBlock = scenePanel.comicPlayer.FindTemplateBlock(comicIdx);
        // The red-star NewMark is moved to the tutorial layer and moved back to the UI after the
        // stage is clicked; if the template or the mark is missing, both moves are skipped.
        GameObject newMark = null;
        if (templateBlock != null)
        {
            newMark = templateBlock.gameObject.FindInChild("NewMark");
            if (newMark != null)
            {
                TutorialManager.Instance.MoveToTutorial(newMark);
            }
        } 

        //等待轉場結束/繪製地圖結束
        while (scenePanel.IsComicTransition || scenePanel.comicPlayer.IsPlaying || scenePanel.comicPlayer.IsLoading)
        {
            yield return new WaitForEndOfFrame();
        }

        //行動力不足的話，要儲值
        while (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint < comicBlock.Cost)
        {
            // The message repeats after each popup closes until action points reach the stage
            // cost, e.g. 3 points against a cost of 5 keeps it showing until the player has at
            // least 5.
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(810));
            yield return new WaitForPopup();
        }

        yield return new WaitForClickWithTip(comicBlock.gameObject, ConstDataUtil.GetTutorialTip(504));

        if (newMark != null)
        {
            TutorialManager.Instance.MoveToUI(newMark);
        }

        yield return new WaitForUI(UIName.ComradeList, true, -1f);
        // Cleared once the comrade list opens, since the scene list no longer needs restoring.
        scenePanel = null;

        //玩家資料出現才能開始載入物件
        while (!ModuleBase<SocialModule>.Instance.IsAdventurerUpdated)
        {
            // Comrade data must be updated before the list panel is read.
            yield return new WaitForEndOfFrame();
        }

        //好友選單/如果有好友
        if (ModuleBase<SocialModule>.Instance.ComradeList.Count > 0)
        {
            comradePanel = FindObjectOfType(typeof(ComradeSelectUIController)) as ComradeSelectUIController;
            if (comradePanel == null)
            {
                Stop();
                yield break;
            }

            // DataProvider[0] relies on the selector holding at least one entry, matching the
            // ComradeList count check above; the player is led to click that first comrade.
            object firstItem = comradePanel.comradeSelector.DataProvider[0];

            //停止捲動功能
            comradePanel.scrollPanel.enabled = false;

            yield return new DNMClickListItem(comradePanel.comradeSelector, firstItem, 505);

            comradePanel.scrollPanel.enabled = true;
        }

        comradePanel = null;
        yield return new WaitForUI(UIName.BattlePrepare, true);

        //戰鬥前置
        BattlePrepareController preparePanel = FindObjectOfType(typeof(BattlePrepareController)) as BattlePrepareController;
        if (preparePanel == null)
        {
            Stop();
            yield break;
        }

        yield return new WaitForClickWithTip(preparePanel.startBtn.gameObject, ConstDataUtil.GetTutorialTip(506));

        // Continues only on a BattleStartReq reply with the enter-battle-scene result; the main
        // and scene panels are then cleared because their pages are gone.
        yield return new WaitForResponse(typeof(BattleStartReq), Response_Result.success_EnterBattleScene);

        mainPanel = null;
        scenePanel = null;

        yield return new WaitForTutorialUI("6Battle3DScene", -1f);
        // The block is set again on arrival in the battle scene and lifted once the top-right
        // functions and the auto button are hidden.
        TutorialManager.Instance.IsBlockUI = true; //開戰鬥就要鎖上

        //取得戰鬥UI
        battlePanel = FindObjectOfType(typeof(BattleUIController)) as BattleUIController;
        if (battlePanel == null)
        {
            Stop();
            yield break;
        }

        //右上功能區
        GameObject funcView = battlePanel.uiGroup.FindInChild("Anchor - TopRight");
        // Falls back to hiding only the pause button when the top-right anchor is not found;
        // OnTerminate repeats the same lookup to show it again.
        if (funcView == null)
        {
            funcView = battlePanel.pauseButton.gameObject; //SubView
        }

        NGUITools.SetActive(battlePanel.m_TwRotationFullAuto.gameObject, false);
        NGUITools.SetActive(funcView, false);

        TutorialManager.Instance.IsBlockUI = false; //解開鎖定

        //等待戰鬥開始
        while (Singleton<DnmAIModule>.Instance.m_RunGameTimer == null || !Singleton<DnmAIModule>.Instance.m_RunGameTimer.IsEnable())
        {
            // Polls each frame until the game timer exists and is enabled, so the creature locks
            // below act on a running battle.
            yield return new WaitForEndOfFrame();
        }

        // Actor UI stays locked until the goddess steps are done; OnTerminate unlocks it if the
        // run stops in the battle scene.
        Singleton<BattleUIController>.Instance.LockAllActorUI(true);

        //先把BOSS鎖上
        TutorialUtility.EnableAllCreature(false);
        TutorialUtility.EnableGodMode(true); //避免戰敗

        yield return new WaitForDrama();

        yield return new DNMClickAny(507, tipPos, false);

        //解鎖所有人
        TutorialUtility.EnableAllCreature(true);

        // GetBoss supplies the creature ID that GetAIMachine maps to its state machine; a null
        // machine stops the tutorial with the creatures already unlocked.
        boss = Singleton<DnmAIModule>.Instance.GetAIMachine(Singleton<DnmAIModule>.Instance.GetBoss().ID);
        if (boss == null)
        {
            Debug.Log("教學失敗, 找不到boss");
            Stop();
            yield break;
        }

        //加不死
        boss.DoAddBuffCmd(undeadSkillID, 9999999f);

        // The buff added with a 9999999 duration keeps the boss alive while the battle runs; this
        // loop waits frame by frame until the boss turns weak.
        while (!boss.MyCreature.IsWeak())
        {
            yield return new WaitForEndOfFrame();
        }

        //定身
        boss.MyCreature.SetBuffTimer(30000f, (int)EFFECT_EIGEN.STUN);

        //鎖上戰鬥UI
        TutorialUtility.EnableAllCreature(false);
        // Creatures, UI and scene clicks are all locked while tip 508 is shown, so the fight
        // cannot go on during the explanation.
        TutorialManager.Instance.IsBlockUI = true;

        //鎖上戰鬥點擊
        TutorialUtility.EnableBattleSceneClick(false);

        yield return new DNMClickAny(508, topTipPos, false); //指出不死原理

        //解除不死Buff
        SKILL_DATA undeadSkill = ConstDataUtil.GetRowData<SKILL_DATA>(undeadSkillID);
        // Removes the stacked buff that the skill row names, ending the state set up before the
        // boss became weak.
        boss.MyCreature.m_BuffSet.DelStackBuff(undeadSkill.n_EIGEN_BUFF);

        //unlock for allow tap creature
        TutorialManager.Instance.IsBlockUI = false;

        //解封指定生物
        TutorialUtility.EnableCreature(boss.MyCreature.ID, true);

        //讓BOSS出現趴下動畫，趕快出現靜立動畫
        if (boss.SetTimer((int)DnmAIStateMachine.StateID.BEING_WEAK, float.MaxValue))
        {
            boss.MyCreature.m_Attribute.m_bIdle = true; //知道剛被打要靜立
        }

        // The tip stays on screen while DNMActorClick waits and is hidden by hand once the boss is
        // lifted.
        TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(509), tipPos2);
        
        //舉起敵人
        yield return new DNMActorClick(boss, true);

        TutorialManager.Instance.HideTip();
        
        //等待黑女神出現
        yield return new WaitForObjectCreated(typeof(BlackGoddessUIController));

        // The panel is searched only after WaitForObjectCreated, and its uiGroup must then become
        // active before the swipe lock is set.
        BlackGoddessUIController goddessPanel = FindObjectOfType(typeof(BlackGoddessUIController)) as BlackGoddessUIController;
        if (goddessPanel == null)
        {
            Stop();
            yield break;
        }

        //等待面板Active
        yield return new WaitForObjectActived(goddessPanel.uiGroup, true);

        //禁止左右切換
        Singleton<BlackGoddessController>.Instance.CanSwipe = false;
        // IsTeach stays set until OnTerminate resets it in the battle scene; CanSwipe is
        // re-enabled earlier only when the custom mask step runs.
        Singleton<BlackGoddessController>.Instance.IsTeach = true;

        yield return new DNMClickAny(510, goddessTipPos, false);

        TutorialManager.Instance.HideTip();

        // The whole mask step, tip 511 and the wait for the goddess panel to close, happens only
        // when the mask prefab was loaded.
        if (customMask != null)
        {
            GameObject mask = TutorialManager.Instance.AddTutorialChild(customMask);

            yield return new DNMClickAny(511, tipPos3, false);

            // The mask instance is destroyed before swiping is allowed again, and the tutorial
            // then waits for the player to close the goddess panel.
            GameObject.Destroy(mask);
            Singleton<BlackGoddessController>.Instance.CanSwipe = true;

            yield return new WaitForObjectActived(goddessPanel.uiGroup, false);

            TutorialManager.Instance.HideTip();
        }

        //解開鎖定
        TutorialUtility.EnableAllCreature(true);
        // Battle controls are given back before waiting for the battle to end; god mode is not
        // turned off here, only in OnTerminate.
        TutorialUtility.EnableBattleSceneClick(true);
        Singleton<BattleUIController>.Instance.LockAllActorUI(false);

        // The tutorial counts as finished only on a BattleEndReq reply with the remove-reward
        // result.
        yield return new WaitForResponse(typeof(BattleEndReq), Response_Result.success_RemoveReward);

        if (item != null)
        {
            //完成教學
            item.Status = (int) Status.BattleEnd;
        }

        // Clearing boss and battlePanel keeps OnTerminate from deleting the buff again or changing
        // battle UI after the battle.
        boss = null;
        battlePanel = null;

        //和主畫面第一次登入一樣的機制
        yield return new WaitForTutorialUI("4Main", -1f);
    }    
    
    /// <summary>
    /// Cleanup when the tutorial terminates: battle-scene locks are reset by scene name, and each
    /// non-null field marks a change still in force that is restored here.
    /// </summary>
    protected override void OnTerminate()
    {
        //把鎖解開
        if (Application.loadedLevelName == "6Battle3DScene")
        {
            Singleton<BlackGoddessController>.Instance.CanSwipe = true;
            Singleton<BlackGoddessController>.Instance.IsTeach = false;
            TutorialUtility.EnableAllCreature(true);
            TutorialUtility.EnableGodMode(false);
            Singleton<BattleUIController>.Instance.LockAllActorUI(false);
        }

        if (comradePanel != null)
        {
            comradePanel.scrollPanel.enabled = true;
            comradePanel = null;
        }

        if (mainPanel != null)
        {
            mainPanel.Menu.enabled = true; //解開選單
            mainPanel = null;
        }

        if (boss != null)
        {
            // Same skill-row lookup as in the battle, so the boss loses the buff if the run ends
            // before it was cleared.
            SKILL_DATA undeadSkill = ConstDataUtil.GetRowData<SKILL_DATA>(undeadSkillID);
            boss.MyCreature.m_BuffSet.DelStackBuff(undeadSkill.n_EIGEN_BUFF);
            boss = null;
        }

        if (battlePanel != null)
        {
            // Same lookup and fallback as in OnTutorial, so the object hidden there is the one
            // shown again.
            GameObject funcView = battlePanel.uiGroup.FindInChild("Anchor - TopRight");
            if (funcView == null)
            {
                funcView = battlePanel.pauseButton.gameObject; //SubView
            }

            NGUITools.SetActive(battlePanel.m_TwRotationFullAuto.gameObject, true);
            NGUITools.SetActive(funcView, true);
            battlePanel = null;
        }
    }
}

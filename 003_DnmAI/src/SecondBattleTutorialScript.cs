/*
 * Runs the second-battle tutorial as one coroutine. It guides the player from the main page
 * through the world map, an area and its first comic stage, and the battle-prepare screen into a
 * scripted battle. There it teaches moving an attack actor and then a recover actor, and marks the
 * tutorial item as BattleEnd once the battle-end response arrives. Each step waits on a yield
 * instruction such as a UI opening, a click on a tipped target or a server response. If an
 * expected controller, object or actor is missing, the coroutine calls Stop() and exits. The panel
 * fields point at UI the script has altered, so OnTerminate can undo those changes if the tutorial
 * ends early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Galnevia.Tutorial;
using DivinaMProtocol;
using DivinaMProtocol.Battle;

public class SecondBattleTutorialScript : TutorialScript
{
    /// <summary>
    /// Stored as an int in TutorialItem.Status; BattleEnd is written once the battle part finishes,
    /// and a later run with that value skips the whole tutorial.
    /// </summary>
    public enum Status
    {
        Beginner = 0,
        BattleEnd = 1
    }
    
    /// <summary>
    /// Seconds; used both as the tween wait limit and as the unscaled-time limit for the attacker
    /// to take damage.
    /// </summary>
    private const float WAIT_TIMEOUT = 300f;
    private ComradeSelectUIController comradePanel;
    private WorldMapController worldPanel;
    private MainController mainPanel;
    private SceneListController scenePanel;
    private BattleUIController battlePanel;
    
    /// <summary>
    /// data is expected to be a TutorialItem; if it is null or another type, the default card IDs
    /// are used and no progress is written back.
    /// </summary>
    protected override IEnumerator OnTutorial(object data)
    {
        yield return new WaitForTutorialUI("4Main", -1);
        yield return new WaitForPopup();
        // 開場前劇情

        string battleBtnName = "01";
        // The stage is fixed to area 1 of world 1 and comic block 0 of that area's first location.
        int areaID = 1;
        int worldID = 1;
        int comicIdx = 0;
        int attackCardID = 230003;
        int recoverCardID = 230004;

        // The tipPos values are offsets passed to ShowTip and DNMClickAny; the MoveTo vectors are
        // battle-field targets that each actor must reach within moveRadius.
        UnityEngine.Vector3 tipPos = new UnityEngine.Vector3(0f, 190f, 0f);
        UnityEngine.Vector3 tipPos2 = new UnityEngine.Vector3(0f, 258f, 0f);
        UnityEngine.Vector3 tipPos3 = new UnityEngine.Vector3(0f, 222f, 0f);
        UnityEngine.Vector3 attackMoveTo = new UnityEngine.Vector3(10.41491f, 0.1f, 2.519613f);
        UnityEngine.Vector3 recoverMoveTo = new UnityEngine.Vector3(4.153101f, 0.1f, 3.469265f);
        float moveRadius = 5f;

        TutorialItem item = data as TutorialItem;
        // needList order is recover card first, attack card second; with fewer than two entries
        // the hard-coded card IDs above are used.
        if (item != null && item.needList.Count >= 2)
        {
            recoverCardID = item.needList[0].value1;
            attackCardID = item.needList[1].value1;
        }
        // This check comes before the opening drama, so a finished tutorial plays nothing.
        if (item != null && item.Status == (int)Status.BattleEnd)
        {
            Skip();
            yield break;
        }
        
        // 開始
        Singleton<UIManager>.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(205), false, false, false);
        yield return new WaitForDrama();

        AreaItem areaItem = ModuleBase<WorldModule>.Instance.FindAreaByID(areaID);
        // The area must exist and be available, and the comic at comicIdx in its first location
        // must be unlocked; otherwise the tutorial stops with a warning.
        if (areaItem == null || areaItem.IsAvaiable == false || areaItem.LocationList[0].LocationList[comicIdx].IsAvaiable == false)
        {
            Debug.LogWarning("教學失敗，指定的區域尚未開啟");
            Stop();
            yield break;
        }

        // From here, input outside tutorial targets is blocked until the battle scene, where it is
        // set again.
        TutorialManager.Instance.IsBlockUI = true;

        // 選兵
        yield return new WaitForUI(UIName.HomeBar, true, -1);
        // If another page is showing, the player is first sent home through the home bar. The home
        // bar tween must finish so the tip lands on the button's final position.
        if (Singleton<UIManager>.Instance.CurrentPage != UIName.Main)
        {
            HomeBarController homeBar = UnityEngine.Object.FindObjectOfType<HomeBarController>();
            if (homeBar == null)
            {
                Stop();
                yield break;
            }

            yield return new WaitForTweener(homeBar.gameObject, WAIT_TIMEOUT);
            yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject, ConstDataUtil.GetTutorialTip(7));
        }

        yield return new WaitForUI(UIName.Main, true, -1);
        mainPanel = UnityEngine.Object.FindObjectOfType<MainController>();
        if (mainPanel == null)
        {
            Stop();
            yield break;
        }

        UnityEngine.GameObject battleBtn = Extension.FindInChild(mainPanel.Menu.gameObject, battleBtnName);
        if (battleBtn == null)
        {
            Stop();
            yield break;
        }

        // The rotating menu is frozen at angle 0 so the battle button stays under its tip. It is
        // re-enabled after the click, and OnTerminate does the same while mainPanel is set.
        mainPanel.Menu.enabled = false;
        mainPanel.Menu.Angle = 0F;
        yield return new WaitForClickWithTip(battleBtn, ConstDataUtil.GetTutorialTip(8));
        mainPanel.Menu.enabled = true;

        WorldItem worldItem = ModuleBase<WorldModule>.Instance.FindWorldByID(worldID);
        // Opens the map page for worldID directly after the click.
        Singleton<UIManager>.Instance.OpenNextPage(UIName.Map, worldItem);

        // 選地圖
        yield return new WaitForUI(UIName.Map, true, -1);
        worldPanel = UnityEngine.Object.FindObjectOfType<WorldMapController>();
        if (worldPanel == null)
        {
            Stop();
            yield break;
        }

        AreaController area = worldPanel.MapView.FindAreaByID(areaID);
        if (area == null)
        {
            Stop();
            yield break;
        }

        // Scrolling is disabled so the area stays under the tip; OnTerminate re-enables it while
        // worldPanel is still set.
        worldPanel.MapView.scrollView.enabled = false;

        // The bonus tip is moved onto the tutorial layer only during the area click and then
        // returned to the UI.
        UnityEngine.GameObject tip = Extension.FindInChild(worldPanel.gameObject, "AreaBonusTip");
        if (tip != null)
        {
            TutorialManager.Instance.MoveToTutorial(tip);
        }
        yield return new WaitForClickWithTip(area.gameObject, ConstDataUtil.GetTutorialTip(9));

        if (tip != null)
        {
            TutorialManager.Instance.MoveToUI(tip);
        }

        worldPanel.MapView.scrollView.enabled = true;
        worldPanel = null;

        yield return new WaitForUI(UIName.SceneList, true, -1);
        scenePanel = UnityEngine.Object.FindObjectOfType<SceneListController>();
        if (scenePanel == null)
        {
            Debug.LogWarning("找不到SceneListController");
            Stop();
            yield break;
        }

        while (scenePanel.comicPlayer.IsLoading) yield return new UnityEngine.WaitForEndOfFrame(); 
        yield return new WaitForTweener(scenePanel.gameObject, WAIT_TIMEOUT);

        DNMComicBlock comicBlock = scenePanel.comicPlayer.FindComicBlock(comicIdx) as DNMComicBlock;
        if (comicBlock == null)
        {
            Debug.LogWarning("找不到漫畫格");
            Stop();
            yield break;
        }

        // The template block's NewMark is raised above the mask during the stage click and
        // returned afterwards.
        ComicBlock templateBlock = scenePanel.comicPlayer.FindTemplateBlock(comicIdx);

        UnityEngine.GameObject newMark = null;
        if (templateBlock != null)
        {
            newMark = Extension.FindInChild(templateBlock.gameObject, "NewMark");
            if (newMark != null)
            {
                TutorialManager.Instance.MoveToTutorial(newMark);
            }
        }

        // skipComrade stays true only for this stage click. It is reset right after, and
        // OnTerminate resets it if the tutorial ends first.
        scenePanel.skipComrade = true;
        yield return new WaitForObjectActived(comicBlock.gameObject, true, -1);
        while (scenePanel.IsComicTransition || scenePanel.comicPlayer.IsPlaying || scenePanel.comicPlayer.IsLoading) yield return new UnityEngine.WaitForEndOfFrame();
        // While action points are below the stage cost, a message is shown and the loop waits for
        // the popup to close, then checks again. The tutorial cannot continue until points
        // suffice.
        while (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint < comicBlock.Cost)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(810));
            yield return new WaitForPopup();
        }
        yield return new WaitForClickWithTip(comicBlock.gameObject, ConstDataUtil.GetTutorialTip(10));
        scenePanel.skipComrade = false;
        scenePanel = null;

        if (newMark != null)
        {
            TutorialManager.Instance.MoveToUI(newMark);
        }

        // 出發前劇本
        yield return new WaitForUI(UIName.BattlePrepare, true, -1);
        BattlePrepareController preparePanel = UnityEngine.Object.FindObjectOfType<BattlePrepareController>();
        if (preparePanel == null)
        {
            Stop();
            yield break;
        }

        yield return new WaitForClickWithTip(preparePanel.startBtn.gameObject, ConstDataUtil.GetTutorialTip(12));
        // Continues only once BattleStartReq returns success_EnterBattleScene.
        yield return new WaitForResponse(typeof(BattleStartReq), Response_Result.success_EnterBattleScene, -1);

        // The menu scene is left here, so the references are dropped and OnTerminate will not
        // touch those pages.
        worldPanel = null;
        scenePanel = null;
        comradePanel = null;
        mainPanel = null;

        // 開戰
        yield return new WaitForTutorialUI("6Battle3DScene", -1);
        TutorialManager.Instance.IsBlockUI = true;

        battlePanel = UnityEngine.Object.FindObjectOfType<BattleUIController>();
        if (battlePanel == null)
        {
            Stop();
            yield break;
        }

        // The top-right anchor, or the pause button if that anchor is missing, is hidden together
        // with the full-auto toggle. OnTerminate shows them again through battlePanel using the
        // same lookup.
        UnityEngine.GameObject funcView = Extension.FindInChild(battlePanel.uiGroup, "Anchor - TopRight");
        if (funcView == null)
        {
            funcView = battlePanel.pauseButton.gameObject;
        }

        NGUITools.SetActive(battlePanel.m_TwRotationFullAuto.gameObject, false);
        NGUITools.SetActive(funcView, false, false);

        TutorialManager.Instance.IsBlockUI = false;

        // Waits until the AI module's game timer exists and is enabled, so the battle is actually
        // running before actors are frozen.
        while (Singleton<DnmAI.DnmAIModule>.Instance.m_RunGameTimer == null || !Singleton<DnmAI.DnmAIModule>.Instance.m_RunGameTimer.IsEnable())
        {
            yield return new UnityEngine.WaitForEndOfFrame();
        }

        // Actor UI is locked, god mode is turned on and every creature is frozen before the
        // opening drama. Scene clicks stay off until a move is taught.
        Singleton<BattleUIController>.Instance.LockAllActorUI(true);
        TutorialUtility.EnableGodMode(true);
        TutorialUtility.EnableAllCreature(false);
        yield return new WaitForDrama();
        TutorialUtility.EnableBattleSceneClick(false);
        yield return new DNMClickAny(101, tipPos);

        // 教攻擊角色
        DnmAI.DnmAIStateMachine attackAI = TutorialUtility.FindFirstActorByCardID(attackCardID);
        DnmAI.DnmAIStateMachine recoverAI = TutorialUtility.FindFirstActorByCardID(recoverCardID);
        if (attackAI == null || recoverAI == null)
        {
            Debug.Log("教學失敗, 找不到場上角色");
            Stop();
            yield break;
        }

        // Only the attacker is unfrozen. The player clicks it, then moves it to within 5 units of
        // attackMoveTo, with scene clicks enabled only during that move.
        TutorialUtility.EnableCreature(attackAI.MyCreature.ID, true);

        TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(106), tipPos2);
        yield return new DNMActorClick(attackAI);

        TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(105), tipPos);
        TutorialUtility.EnableBattleSceneClick(true);
        yield return new DNMActorMoveTo(attackAI, attackMoveTo, moveRadius);
        TutorialUtility.EnableBattleSceneClick(false);
        TutorialUtility.EnableCreature(attackAI.MyCreature.ID, false);

        yield return new DNMClickAny(102, tipPos);
        // Monsters are unfrozen so they can engage the attacker.
        TutorialUtility.EnableAllMonster(true);

        // 等角色打怪
        float timeLeft = 0f;
        while (attackAI.MyCreature.HP >= attackAI.MyCreature.MaxHP)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
            timeLeft += UnityEngine.Time.unscaledDeltaTime;
            if (timeLeft >= WAIT_TIMEOUT)
            {
                Stop();
                yield break;
            }
        }

        TutorialUtility.EnableAllMonster(false);

        // After a half-second pause and tip 103, every creature is frozen again before the recover
        // lesson.
        yield return new UnityEngine.WaitForSeconds(0.5f);
        yield return new DNMClickAny(103, tipPos);
        TutorialUtility.EnableAllCreature(false);

        TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(107), tipPos3);
        TutorialUtility.EnableBattleSceneClick(true);
        // The recover actor is selected by code, so the player only has to move it to within 5
        // units of recoverMoveTo.
        Singleton<BattleUIController>.Instance.ClickActorModel(recoverAI.MyCreatureID);
        yield return new DNMActorMoveTo(recoverAI, recoverMoveTo, moveRadius);
        TutorialUtility.EnableBattleSceneClick(false);

        yield return new DNMClickAny(104, tipPos);
        // After the final tip, all creatures, scene clicks and actor UI are released so the player
        // finishes the battle freely.
        TutorialUtility.EnableAllCreature(true);
        TutorialUtility.EnableBattleSceneClick(true);

        Singleton<BattleUIController>.Instance.LockAllActorUI(false);
        // Waits for BattleEndReq to return success_RemoveReward.
        yield return new WaitForResponse(typeof(BattleEndReq), Response_Result.success_RemoveReward, -1);

        // 結束
        if (item != null)
        {
            // Recording BattleEnd makes the next run skip.
            item.Status = (int)Status.BattleEnd;
        }

        battlePanel = null;
        yield return new WaitForTutorialUI("4Main", -1);
    }

    /// <summary>
    /// Runs when the tutorial ends early. Battle changes are undone only while the battle scene is
    /// loaded, and each non-null field marks a page change that is still in effect.
    /// </summary>
    protected override void OnTerminate()
    {
        if (UnityEngine.Application.loadedLevelName == "6Battle3DScene")
        {
            TutorialUtility.EnableAllCreature(true);
            TutorialUtility.EnableGodMode(false);
            TutorialUtility.EnableBattleSceneClick(true);
            Singleton<BattleUIController>.Instance.LockAllActorUI(false);
        }

        if (comradePanel != null)
        {
            comradePanel.scrollPanel.enabled = true;
            comradePanel = null;
        }

        if (worldPanel != null)
        {
            worldPanel.MapView.scrollView.enabled = true;
            worldPanel = null;
        }

        if (mainPanel != null)
        {
            mainPanel.Menu.enabled = true;
            mainPanel = null;
        }

        if (scenePanel != null)
        {
            scenePanel.skipComrade = false;
            scenePanel = null;
        }

        // funcView is looked up again with the same fallback used when it was hidden.
        if (battlePanel != null)
        {
            UnityEngine.GameObject funcView = Extension.FindInChild(battlePanel.uiGroup, "Anchor - TopRight");
            if (funcView == null)
            {
                funcView = battlePanel.pauseButton.gameObject;
            }

            NGUITools.SetActive(battlePanel.m_TwRotationFullAuto.gameObject, true);
            NGUITools.SetActive(funcView, true);
            battlePanel = null;
        }
    }
}

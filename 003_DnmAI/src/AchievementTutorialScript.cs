/*
 * Coroutine tutorial that walks the player from the main screen to claiming one achievement's
 * reward. It waits for the "4Main" tutorial UI and for popups to close, and checks that the
 * achievement is complete. It then blocks UI input and long presses, plays a drama, and steers the
 * player through the home button, the menu-bar reward button, the award list and the achievement
 * list. It finishes only when the claim request answers with CLAIM_SUCCESS. OnTerminate re-enables
 * long presses when the run is terminated.
 */
using Galnevia.Tutorial;
using DivinaMProtocol;
using System.Collections;

public class AchievementTutorialScript : TutorialScript {

    private const DivinaMProtocol.Common.AchievementUtility.AchievementStatus ACHIEVEMENT_COMPLETE = (DivinaMProtocol.Common.AchievementUtility.AchievementStatus)2;
    private const Response_Result CLAIM_SUCCESS = (Response_Result)1800;

    protected override IEnumerator OnTutorial(object data) {
        yield return new WaitForTutorialUI("4Main", -1);
        yield return new WaitForPopup();
        // The achievement id comes from constant variable 185 and is looked up in
        // AchievementModule.
        int achievementID = ConstDataUtil.GetIVariable(185);
        ACHIEVEMENT achievement = ModuleBase<AchievementModule>.Instance.GetAchievementData(achievementID);
        // Missing achievement data does not stop the run here; the later check before the list
        // click stops it instead.
        if (achievement != null) {
            if (ModuleBase<AchievementModule>.Instance.GetAchievementStatus(achievement) != ACHIEVEMENT_COMPLETE) {
                UnityEngine.Debug.LogWarning("教學失敗，成就未達成");
                Stop();
                yield break;
            }
        }
        // Input blocking and long-press suppression set here stay on through every step and are
        // reverted after the claim response.
        TutorialManager.Instance.IsBlockUI = true;
        LongPressDetector.GlobalEnabled = false;
        yield return new WaitForUI(UIName.HomeBar, true, 10f);
        // On the world map, waits on the map panel's tweener before the drama popup opens.
        if (Singleton<UIManager>.Instance.CurrentPage == UIName.Map) {
            WorldMapController mapPanel = UnityEngine.Object.FindObjectOfType<WorldMapController>();
            if (mapPanel != null) {
                yield return new WaitForTweener(mapPanel.gameObject, 300f);
            }
        }
        Singleton<UIManager>.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(211), false, false, false);
        yield return new WaitForDrama();
        // The home-button step runs only when the drama leaves the player off the Main page.
        if (Singleton<UIManager>.Instance.CurrentPage != UIName.Main) {
            HomeBarController homeBar = UnityEngine.Object.FindObjectOfType<HomeBarController>();
            if (homeBar == null) {
                Stop();
                yield break;
            }
            yield return new WaitForTweener(homeBar.gameObject, 300f);
            yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject, ConstDataUtil.GetTutorialTip(602), null, true);
        }
        yield return new WaitForUI(UIName.Main, true, 10f);
        yield return new WaitForUI(UIName.MenuBar, true, 10f);
        MenuBarController menuBar = UnityEngine.Object.FindObjectOfType<MenuBarController>();
        if (menuBar == null) {
            Stop();
            yield break;
        }
        yield return new WaitForTweener(menuBar.gameObject, 300f);
        // The reward button's parent is moved to the tutorial side for the click and moved back to
        // the UI right after it.
        TutorialManager.Instance.MoveToTutorial(menuBar.rewardBtn.transform.parent.gameObject);
        yield return new WaitForClickWithTip(menuBar.rewardBtn.gameObject, ConstDataUtil.GetTutorialTip(603), null, true);
        TutorialManager.Instance.MoveToUI(menuBar.rewardBtn.transform.parent.gameObject);
        yield return new WaitForUI(UIName.AwardFuncList, true, 10f);
        AwardFuncListPanel funcPanel = UnityEngine.Object.FindObjectOfType<AwardFuncListPanel>();
        if (funcPanel == null) {
            Stop();
            yield break;
        }
        // The award list's data provider is cast to a ButtonListParam list, and the entry with
        // command id 0 is the one the player must click.
        System.Collections.Generic.List<ButtonListParam> buttons = (System.Collections.Generic.List<ButtonListParam>)funcPanel.listView.DataProvider;
        ButtonListParam buttonData = buttons.Find(x => x.iCommandID == 0);
        yield return new DNMClickListItem(funcPanel.listView, buttonData, 603);
        yield return new WaitForUI(UIName.Achievement, true, 10f);
        AchievementController controller = UnityEngine.Object.FindObjectOfType<AchievementController>();
        if (controller == null || achievement == null) {
            Stop();
            yield break;
        }
        // Clicking the achievement's own row sends the claim; any other result than CLAIM_SUCCESS
        // cancels the wait and ends the tutorial.
        yield return new DNMClickListItem(controller.listView, achievement, 604);
        yield return new WaitForResponse(typeof(DivinaMProtocol.Achievement.AchievementClaimReq), CLAIM_SUCCESS);
        TutorialManager.Instance.IsBlockUI = false;
        LongPressDetector.GlobalEnabled = true;
    }

    protected override void OnTerminate() {
        LongPressDetector.GlobalEnabled = true;
    }
}

/*
 * Guides the player to harvest the territory gold mine: it first waits out page transitions, drama
 * on the scene list or the map animation, plays a drama, returns to the main page if needed, then
 * opens the territory page. The gold mine view's check is stopped and its phase forced, and a
 * proxy widget on the tutorial layer gives the tips and clicks a target for the mine. After the
 * proxy click the real view is sent OnClick, its check restarts, and the run ends on the harvest
 * reply. territoryPanel is kept so OnTerminate can restart the check if the run stops early.
 */
using DivinaMProtocol;
using DivinaMProtocol.Territory;
using Galnevia.Tutorial;
using System.Collections;
using UnityEngine;

/// <summary>
/// 金礦教學
/// </summary>
public class GoldmineTutorialScript : TutorialScript
{
    private TerritoryController territoryPanel;

    protected override IEnumerator OnTutorial(System.Object data)
    {
        #region 調整上下文
        //等待主畫面
        yield return new WaitForTutorialUI("4Main", -1f);
        yield return new WaitForPopup(); //等待推送通知

        //確保畫面停止轉場
        while (UIManager.Instance.IsPageTransition)
        {
            // Yielding a plain value waits one frame, so the page is polled each frame until its
            // transition ends.
            yield return 1;
        }

        UIName nowPage = UIManager.Instance.CurrentPage;
        switch (nowPage)
        {
            case UIName.SceneList:
                //等待劇情結束
                yield return new WaitForDrama();
                break;

            case UIName.Map:
                // Only a map page whose controller is found waits for its animation; other pages
                // go straight on.
                WorldMapController mapPanel = UIManager.Instance.FindUI(UIName.Map, false) as WorldMapController;
                if (mapPanel != null)
                {
                    //等待地圖動畫結束
                    yield return new WaitForEndOfFrame();
                    while (mapPanel.IsPlaying)
                        yield return new WaitForEndOfFrame();
                }
                break;
        }
        #endregion

        UIManager.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(285), false, false, false);
        
        yield return new WaitForDrama();

        //鎖定UI操作
        TutorialManager.Instance.IsBlockUI = true;

        #region 回到主畫面
        //是否在主畫面上
        if (UIManager.Instance.CurrentPage != UIName.Main)
        {
            HomeBarController homePanel = UIManager.Instance.FindUI(UIName.HomeBar, false) as HomeBarController; 
            if (homePanel == null)
            {
                Stop();
                yield break;
            }

            yield return new WaitForClickWithTip(homePanel.HomeBtn.gameObject, ConstDataUtil.GetTutorialTip(1301));

            // After the home click, waits for the home bar again before the menu bar is looked up.
            yield return new WaitForUI(UIName.HomeBar, true, -1f);
        }
        #endregion

        #region 領地金礦教學
        MenuBarController menuPanel = UIManager.Instance.FindUI(UIName.MenuBar, false) as MenuBarController;
        if (menuPanel == null)
        {
            Stop();
            yield break;
        }

        yield return new WaitForClickWithTip(menuPanel.territoryBtn.gameObject, ConstDataUtil.GetTutorialTip(1302));

        yield return new WaitForUI(UIName.Territory, true, -1f);

        territoryPanel = UIManager.Instance.FindUI(UIName.Territory, false) as TerritoryController;
        if (territoryPanel == null)
        {
            Stop();
            yield break;
        }

        // StopCheck and phase 2 hold the view in a fixed state for the tips; StartCheck undoes the
        // stop after the last click and in OnTerminate.
        territoryPanel.GoldMineView.StopCheck();
        territoryPanel.GoldMineView.UpdatePhase(2);

        // The proxy gets a BoxCollider sized by its widget, 245 by 148 with a bottom pivot at x
        // -390, as the click target for the mine steps.
        GameObject goldmineProxy = TutorialManager.Instance.AddTutorialChild();

        //建立金礦點擊區
        goldmineProxy.AddComponent<BoxCollider>();
        UIWidget widget = goldmineProxy.AddComponent<UIWidget>();
        widget.pivot = UIWidget.Pivot.Bottom;
        widget.autoResizeBoxCollider = true;
        widget.width = 245;
        widget.height = 148;
        goldmineProxy.transform.localPosition = new Vector3(-390f, 0);

        yield return new WaitForClickAnyWithTip(goldmineProxy, ConstDataUtil.GetTutorialTip(1303));

        yield return new WaitForClickAnyWithTip(ConstDataUtil.GetTutorialTip(1304));

        yield return new WaitForClickAnyWithTip(ConstDataUtil.GetTutorialTip(1305));

        // The last click waits on the proxy; the real view is then sent OnClick by hand so the
        // harvest runs through its own handler.
        yield return new WaitForClickWithTip(goldmineProxy, ConstDataUtil.GetTutorialTip(1306), null, false);

        territoryPanel.GoldMineView.SendMessage("OnClick");
        territoryPanel.GoldMineView.StartCheck();

        // The run finishes only on the TutorialHarvestGoldMineReq reply with the territory result.
        yield return new WaitForResponse(typeof(TutorialHarvestGoldMineReq), Response_Result.success_Territory);
        #endregion

        TutorialManager.Instance.IsBlockUI = false;
    }

    /// <summary>
    /// territoryPanel is not cleared at the end of OnTutorial, so it is set whenever the territory
    /// page was reached and its check is restarted here.
    /// </summary>
    protected override void OnTerminate()
    {
        if (territoryPanel != null)
        {
            territoryPanel.GoldMineView.StartCheck();

            territoryPanel = null;
        }
    }
}

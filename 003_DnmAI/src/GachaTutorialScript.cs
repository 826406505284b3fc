/*
 * Walks the player through one gacha draw: from the main screen to the shop button, the shop list
 * entry whose command ID is 0, the buy-one button and the purchase confirm, then waits for the
 * draw animation and result to come and go. Each step waits for a page, a tween or a highlighted
 * click, and a missing controller stops the run. UI blocking and global long-press detection are
 * switched off at the start and back on at the end, and gachaPanel is kept so OnTerminate can
 * re-enable its scroll view and long press if the run ends early. GachaEnd is written as soon as
 * the server answers the draw.
 */
using DivinaMProtocol;
using DivinaMProtocol.Gacha;
using Galnevia.Tutorial;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 抽卡教學
/// </summary>
public class GachaTutorialScript : TutorialScript
{
    /// <summary>
    /// Stored as an int in TutorialItem.Status; GachaEnd makes later runs skip.
    /// </summary>
    public enum Status
    {
        Beginner, //尚未完成
        GachaEnd, //抽卡完成
    }

    /// <summary>
    /// Held in a field so OnTerminate can find the scroll view around buyOneBtn again.
    /// </summary>
    private GachaPanelController gachaPanel;

    protected override IEnumerator OnTutorial(object data)
    {
        yield return new WaitForTutorialUI("4Main", -1f);
        yield return new WaitForPopup();

        //完成時略過
        TutorialItem item = data as TutorialItem;
        if (item != null && item.Status == (int)Status.GachaEnd)
        {
            Skip();
            yield break;
        }

        //出劇情
        UIManager.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(212), false, false, false);
        yield return new WaitForDrama();

        //鎖定UI操作
        TutorialManager.Instance.IsBlockUI = true;
        // Long press is turned off globally, not per panel, so OnTerminate turns it back on
        // whatever step the run stopped at.
        LongPressDetector.GlobalEnabled = false;

        //是否在主畫面上
        yield return new WaitForUI(UIName.HomeBar, true);
        if (UIManager.Instance.CurrentPage != UIName.Main)
        {
            HomeBarController homeBar = FindObjectOfType(typeof(HomeBarController)) as HomeBarController; //首頁按鈕
            if (homeBar == null)
            {
                Stop();
                yield break;
            }

            yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject, ConstDataUtil.GetTutorialTip(702));
        }

        //主畫面出現
        yield return new WaitForUI(UIName.Main, true, -1f);
        yield return new WaitForUI(UIName.MenuBar, true);

        MenuBarController menuBar = FindObjectOfType(typeof(MenuBarController)) as MenuBarController;
        if (menuBar == null)
        {
            Stop();
            yield break;
        }

        //商城按鈕出現
        yield return new WaitForTweener(menuBar.gameObject, 300f);

        //移動選單外框到教學層
        TutorialManager.Instance.MoveToTutorial(menuBar.shopBtn.transform.parent.gameObject);

        // The button's parent frame is moved to the tutorial layer, not the button alone, and it
        // is put back right after the click.
        yield return new WaitForClickWithTip(menuBar.shopBtn.gameObject, ConstDataUtil.GetTutorialTip(703));

        //還原選單外框
        TutorialManager.Instance.MoveToUI(menuBar.shopBtn.transform.parent.gameObject);

        yield return new WaitForUI(UIName.Store, true);

        StoreMenuController funcPanel = FindObjectOfType(typeof(StoreMenuController)) as StoreMenuController;
        if (funcPanel == null)
        {
            Stop();
            yield break;
        }

        //要點的選項物件
        List<ButtonListParam> buttons = (List<ButtonListParam>)funcPanel.listView.DataProvider;
        // The entry with command ID 0 is the one the player must tap; Find returns the first match
        // or null when none exists.
        ButtonListParam buttonData = buttons.Find(delegate(ButtonListParam x) { return (x.iCommandID == 0); });
        
        yield return new DNMClickListItem(funcPanel.listView, buttonData, 706);

        yield return new WaitForUI(UIName.Gacha, true, -1f);

        gachaPanel = FindObjectOfType(typeof(GachaPanelController)) as GachaPanelController;
        if (gachaPanel == null)
        {
            Stop();
            yield break;
        }

        // The nearest parent UIScrollView is frozen while the buy button is awaited, so the button
        // cannot scroll away from the tip.
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gachaPanel.buyOneBtn.transform);
        if (scrollView != null)
        {
            //停止捲動功能
            scrollView.enabled = false;
        }

        //延遲一秒，因為影片要出來
        yield return new WaitForSeconds(1f);

        //資訊面板出現
        yield return new WaitForObjectActived(gachaPanel.gachaInfoView.gameObject, true, -1f);
        yield return new WaitForTweener(gachaPanel.gachaInfoView.gameObject, 300f);

        yield return new WaitForClickWithTip(gachaPanel.buyOneBtn.gameObject, ConstDataUtil.GetTutorialTip(704));

        if (scrollView != null)
        {
            //解除捲動功能
            scrollView.enabled = true;
        }

        yield return new WaitForUI(UIName.StoreMessageBox, true);

        // Looked up through UIManager rather than a scene search; the cast gives null for any
        // other type, which stops the run.
        StoreMessageBoxController storePanel = Singleton<UIManager>.Instance.FindUI(UIName.StoreMessageBox, false) as StoreMessageBoxController;
        if (storePanel == null)
        {
            Stop();
            yield break;
        }

        //購買選單出現
        yield return new WaitForTweener(storePanel.gameObject, 300f);
        
        yield return new WaitForClickWithTip(storePanel.confirmBtn.gameObject, ConstDataUtil.GetTutorialTip(705));

        // Status is recorded on the server's draw reply, before the animation, so a later run
        // skips even if this one ends during the effect.
        yield return new WaitForResponse(typeof(GachaReq), Response_Result.success_Gacha);

        if (item != null)
        {
            //完成教學
            item.Status = (int)Status.GachaEnd;
        }

        //抽卡影片出現
        yield return new WaitForObjectActived(gachaPanel.gachaEffect.gameObject, true);
        TutorialManager.Instance.IsBlockUI = false;

        //影片播完消失
        yield return new WaitForObjectActived(gachaPanel.gachaEffect.gameObject, false, -1f);
        if (gachaPanel.gachaResultListOneItem != null)
        {
            //如果結果出來了
            yield return new WaitForObjectActived(gachaPanel.gachaCardResultListOneItem.gameObject, true);
            yield return new WaitForObjectActived(gachaPanel.gachaCardResultListOneItem.gameObject, false, -1f);
        }

        //教學結束
        TutorialManager.Instance.IsBlockUI = false;
        LongPressDetector.GlobalEnabled = true;

        yield break;
    }

    /// <summary>
    /// Long press is restored in every case; the scroll view is re-enabled only when gachaPanel was
    /// found.
    /// </summary>
    protected override void OnTerminate()
    {
        //長按恢復
        LongPressDetector.GlobalEnabled = true;

        if (gachaPanel != null)
        {
            UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gachaPanel.buyOneBtn.transform);
            if (scrollView != null)
            {
                //解除捲動功能
                scrollView.enabled = true;
            }

            gachaPanel = null;
        }
    }
}

/*
 * Teaches changing the leader skill. It plays a drama, then opens the world tree page itself and
 * guides the leader skill select button. On the card list, a per-frame loop swaps between a
 * choose-a-card tip and a confirm tip as the selection empties or fills, until a page transition
 * starts. Afterwards it guides the skill item, two click-anywhere tips and the confirm button. It
 * then waits for a successful ReplaceLeaderSkillReq response and sends the player home and on to
 * the battle button on the main menu. Input blocking and long press are switched off after the
 * first drama and restored just before the closing drama.
 */
using System.Collections.Generic;
using DivinaMProtocol;
using Galnevia.Tutorial;
using UnityEngine;

// 150. 리더 스킬
public class LeaderSkillTutorialScript : TutorialScript
{
    protected override System.Collections.IEnumerator OnTutorial(object data)
    {
        // @1. 메인UI 대기
        yield return new WaitForTutorialUI("4Main");

        // @2. 팝업 대기
        yield return new WaitForPopup();

        // @2.5. 대사 팝업 노출
        UIManager.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(214));

        // @3. 대사 종료 대기
        yield return new WaitForDrama();

        TutorialManager.Instance.IsBlockUI = true;
        LongPressDetector.GlobalEnabled = false;

        // @4. 세계수 UI로 이동
        UIManager.Instance.OpenNextPage(UIName.WorldTree);

        // @5. 세계수UI 대기(최대 10초)
        yield return new WaitForUI(UIName.WorldTree);

        // @5.5. 타겟판넬 체크
        WorldTreeController worldTreePanel =
            Singleton<UIManager>.Instance.FindUI(UIName.WorldTree, false) as WorldTreeController;

        // The leader skill view must be active in the hierarchy, otherwise its select button
        // cannot be targeted.
        if (worldTreePanel == null || !worldTreePanel.leaderSkillView.gameObject.activeInHierarchy)
        {
            Stop();
            yield break;
        }

        // @6. 리더 스킬 카드 변경을 유도
        yield return new WaitForClickWithTip(worldTreePanel.leaderSkillView.selectBtn.gameObject,
            ConstDataUtil.GetTutorialTip(901));

        // @7. 카드선택UI로 변경되고 대기
        yield return new WaitForUI(UIName.CardList);

        // @7.5. 카드선택UI 체크
        CardListPanelController cardPanel =
            Singleton<UIManager>.Instance.FindUI(UIName.CardList, false) as CardListPanelController;

        // An empty card list stops the tutorial, because the loop below needs a card to be
        // selected.
        if (cardPanel == null || cardPanel.CardSelectorView.DataProvider == null ||
            cardPanel.CardSelectorView.DataProvider.Count == 0)
        {
            Stop();
            yield break;
        }

        // @8. 임의의 카드 포커스 + 유도
        TutorialManager.Instance.MoveToTutorial(cardPanel.gameObject);

        // The flag starts true, so the first frame with nothing selected shows the choose-card
        // tip. It flips on each change of selection state, so each tip is shown once per change
        // rather than every frame. Example: empty selection shows the choose-card tip and sets
        // false; selecting a card shows the tip on ConfirmBtn and sets true; deselecting shows the
        // choose-card tip again.
        bool isConfirmStep = true;
        // The loop has no timeout and ends only when UIManager reports a page transition.
        while (!UIManager.Instance.IsPageTransition)
        {
            // @9. 리스트에 카드 선택확인
            if (cardPanel.CardSelectorView.SelectedList == null || cardPanel.CardSelectorView.SelectedList.Count == 0)
            {
                if (isConfirmStep)
                {
                    isConfirmStep = false;
                    TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(902), new Vector3(0, -209.0f)); // @10. 카드선택 유도
                }
            }
            else
            {
                if (!isConfirmStep)
                {
                    isConfirmStep = true;
                    TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(908), cardPanel.ConfirmBtn.transform); // @10.5. 카드선택 유도
                }
            }

            yield return new WaitForEndOfFrame();
        }

        // This pairs with MoveToTutorial before the loop, and the last loop tip is hidden here.
        TutorialManager.Instance.MoveToUI(cardPanel.gameObject);
        TutorialManager.Instance.HideTip();

        // @11. 세계수UI로 돌아가고 대기
        yield return new WaitForUI(UIName.WorldTree, true, 180); // 최대 3분

        // @12. 스킬카드 클릭을 유도
        yield return new WaitForClickWithTip(worldTreePanel.leaderSkillView.skillList.FindItemRenderer(0).gameObject, ConstDataUtil.GetTutorialTip(903));

        // @13. 닫기 유도
        yield return new DNMClickAny(904, Vector3.zero, true);

        // @14. 확인 버튼 유도
        yield return new DNMClickAny(905, Vector3.zero, true);

        // @15. 리더스킬 변경 유도
        yield return new WaitForClickWithTip(worldTreePanel.leaderSkillView.confirmBtn.gameObject, ConstDataUtil.GetTutorialTip(906));

        // @16. 리더스킬 변경 응답기다리기
        yield return new WaitForResponse(typeof(DivinaMProtocol.WorldTree.ReplaceLeaderSkillReq), Response_Result.succes_WorldTree);

        // @17. 리더스킬 변경 응답성공 대기
        yield return new WaitForUI(UIName.MyCardDetail, true, 180);

        // @18. 홈 버튼이 나올 때까지 대기(최대 10초)
        HomeBarController homeBar = FindObjectOfType(typeof(HomeBarController)) as HomeBarController;
        yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject, ConstDataUtil.GetTutorialTip(802));
        yield return new WaitForUI(UIName.Main);

        // @19. 전투버튼
        string battleBtnName = "01";

        MainController mainPanel = FindObjectOfType(typeof(MainController)) as MainController;
        if (mainPanel == null)
        {
            Stop();
            yield break;
        }

        // The battle button is found by child name under the main menu; if it is absent, the
        // tutorial stops.
        GameObject battleBtn = mainPanel.Menu.gameObject.FindInChild(battleBtnName);
        if (battleBtn == null)
        {
            Stop();
            yield break;
        }

        // The menu component is disabled and its Angle reset before the tip is attached. It is not
        // re-enabled in this coroutine.
        mainPanel.Menu.enabled = false;
        mainPanel.Menu.Angle = 0f;

        yield return new WaitForClickWithTip(battleBtn, ConstDataUtil.GetTutorialTip(10));
        yield return new WaitForUI(UIName.Map);

        // Input is unblocked before the closing drama, so the drama runs with normal input.
        TutorialManager.Instance.IsBlockUI = false;

        LongPressDetector.GlobalEnabled = true;

        UIManager.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(215));
        yield return new WaitForDrama();
    }

    protected override void OnTerminate()
    {
        LongPressDetector.GlobalEnabled = true;
    }
}

/*
 * Guides placing a chosen card into a fixed slot of a fixed party. The card ID defaults to a
 * constant and is replaced by the first need in the tutorial data; the party and slot indices
 * never change. If needed, it first opens the map, plays a drama, and then blocks input and
 * disables long press. It leads through the home button, the menu card button, the card function
 * list, the party UI, the slot, the card list and confirm, and then home again. The final wait is
 * for a successful UpdatePartyReq response, after which both global flags are restored.
 */
using System.Collections.Generic;
using DivinaMProtocol;
using Galnevia.Tutorial;
using UnityEngine;

// 119. 파티(포메이션) 배치
public class PartyTutorialScript : TutorialScript
{
    protected override System.Collections.IEnumerator OnTutorial(object data)
    {
        // @1. 메인UI 대기
        yield return new WaitForTutorialUI("4Main");

        // @2. 팝업 대기
        yield return new WaitForPopup();

        // @3. 대상 카드(2단 뾰족심장) / 슬롯 파티(1) _ 슬롯위치(3)
        int selectMember = 230004;
        // The drama ID is read from constant data rather than from the tutorial data.
        int firstDramaID = ConstDataUtil.GetIVariable(192);
        // The party and slot indices are constants. Tutorial data overrides only the card ID.
        const int partyIndex = 0;
        const int partySlotIndex = 2;

        TutorialItem item = data as TutorialItem;
        // Only the first need is read. An empty list or missing data keeps the default card.
        if (item != null && item.needList.Count > 0)
        {
            selectMember = item.needList[0].value1;
        }

        // @3.5. 맵으로 이동
        if (UIManager.Instance.CurrentPage != UIName.Map)
        {
            // The map is opened with the world whose ID is 1, and only when the current page is
            // not already the map.
            WorldItem firstWorld = ModuleBase<WorldModule>.Instance.FindWorldByID(1);
            UIManager.Instance.OpenNextPage(UIName.Map, firstWorld);

            yield return new WaitForUI(UIName.Map, true, -1f); // 맵으로 이동될 때까지 대기
        }

        // @4.5. 컷신 대사
        UIManager.Instance.Popup(UIName.Drama, firstDramaID);
        yield return new WaitForDrama(); // 팝업창에 뜬 Dialog가 닫힐 때 까지 대기

        // Blocking starts only after the drama closes, so the drama itself runs with normal input.
        TutorialManager.Instance.IsBlockUI = true;

        LongPressDetector.GlobalEnabled = false;

        // @5. 홈바 대기
        yield return new WaitForUI(UIName.HomeBar); // 홈바 UI 로딩 대기

        HomeBarController homeBar = FindObjectOfType(typeof(HomeBarController)) as HomeBarController;
        if (homeBar == null)
        {
            this.Stop();
            yield break;
        }

        // @6. 홈바 이동되는지 체크
        yield return new WaitForTweener(homeBar.gameObject, 300);

        // @7. 홈 버튼이 나올 때까지 대기(최대 10초)
        yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject,
            ConstDataUtil.GetTutorialTip(1));

        // @8. 메인UI 대기
        yield return new WaitForUI(UIName.Main);

        // @9. 메뉴바 대기(최대 10초)
        yield return new WaitForUI(UIName.MenuBar); // Menu UI 로딩 대기 (최대 10초)

        MenuBarController menuUI = FindObjectOfType(typeof(MenuBarController)) as MenuBarController;
        if (menuUI == null)
        {
            this.Stop();
            yield break;
        }

        // @10. 메뉴바 이동되는지 체크
        yield return new WaitForTweener(menuUI.gameObject, 300);

        // @11. <메뉴바의 카드 버튼을 누름>을 유도
        yield return new WaitForClickWithTip(menuUI.actorBtn.gameObject,
            ConstDataUtil.GetTutorialTip(2));

        // @12. 함수리스트 대기(최대 10초)
        yield return new WaitForUI(UIName.CardFuncList);

        // @13. <파티UI 버튼을 누름>을 유도
        CardFuncListPanel cardFunc = FindObjectOfType(typeof(CardFuncListPanel)) as CardFuncListPanel;
        if (cardFunc == null)
        {
            this.Stop();
            yield break;
        }

        List<ButtonListParam> partyButtons = cardFunc.listView.DataProvider as List<ButtonListParam>;
        // The list entry is picked by iCommandID from the function list's DataProvider and handed
        // to DNMClickListItem.
        ButtonListParam buttonData = partyButtons.Find(x => x.iCommandID == 3);

        yield return new DNMClickListItem(cardFunc.listView, buttonData, 3);

        // @14. 파티UI 대기(최대 10초)
        yield return new WaitForUI(UIName.Party);

        // @15. 첫번째 파티로 이동
        PartyPanelController partyController = FindObjectOfType(typeof(PartyPanelController)) as PartyPanelController;
        if (partyController == null)
        {
            Stop();
            yield break;
        }

        // MoveToParty runs before the renderer lookup, and a null renderer for that index stops
        // the tutorial.
        partyController.PartyListView.MoveToParty(partyIndex);

        PartyItemRenderer partyRenderer = partyController.PartyListView.PartySelector.FindItemRenderer(partyIndex) as PartyItemRenderer;

        if (partyRenderer == null)
        {
            Stop();
            yield break;
        }

        // @16. 3번째 슬롯으로 이동 유도
        CardItem memberData = ModuleBase<CardModule>.Instance.FindCardByCardID(selectMember);

        if (memberData == null)
        {
            Stop();
            yield break;
        }

        PartyMemberItemRenderer member =
            partyRenderer.MemberListView.FindItemRenderer(partySlotIndex) as PartyMemberItemRenderer;

        if (member == null) {
            Stop();
            yield break;
        }

        // Scrolling of the party selector is off only while waiting for the slot click and is
        // switched back on right after.
        partyController.PartyListView.PartySelector.ScrollView.enabled = false;
        yield return new WaitForClickWithTip(member.gameObject, ConstDataUtil.GetTutorialTip(4));
        partyController.PartyListView.PartySelector.ScrollView.enabled = true;

        // @17. 카드UI 대기(최대 10초)
        yield return new WaitForUI(UIName.CardList);


        // @18. 배치할 카드 선택을 유도
        CardListPanelController cardListController =
            FindObjectOfType(typeof(CardListPanelController)) as CardListPanelController;

        if (cardListController == null)
        {
            Stop();
            yield break;
        }

        // The card object found earlier is the item highlighted in the card list.
        yield return new DNMClickListItem(cardListController.CardSelectorView, memberData, 5);

        // @19. <확인 버튼을 누름>을 유도
        yield return new WaitForClickWithTip(cardListController.ConfirmBtn.gameObject,
            ConstDataUtil.GetTutorialTip(6));

        // @20. 파티UI 대기(최대 10초)
        yield return new WaitForUI(UIName.Party);

        // @20.5. 홈 버튼이 나올 때까지 대기(최대 10초)
        homeBar = FindObjectOfType(typeof(HomeBarController)) as HomeBarController;
        // The home bar is looked up again after returning to the party UI instead of reusing the
        // earlier reference.
        if (homeBar == null)
        {
            this.Stop();
            yield break;
        }

        yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject, ConstDataUtil.GetTutorialTip(1));

        // @21. 변경된 파티정보 수신
        yield return new WaitForResponse(typeof(DivinaMProtocol.House.UpdatePartyReq), Response_Result.success_House);

        LongPressDetector.GlobalEnabled = true;

        TutorialManager.Instance.IsBlockUI = false;
    }

    /// <summary>
    /// Termination restores long press only, matching the flag this tutorial turned off.
    /// </summary>
    protected override void OnTerminate()
    {
        //전체 LongPress 가능하도록 셋팅
        LongPressDetector.GlobalEnabled = true;
    }
}

/*
 * Walks the player through enhancing a card, one coroutine step at a time, each step waiting for a
 * UI, a click, a tween, a drama or a server response before moving on. The card and material IDs
 * start from built-in defaults and are replaced together by the tutorial data when it supplies at
 * least two needs. While it runs, it toggles two global flags: TutorialManager.Instance.IsBlockUI
 * and LongPressDetector.GlobalEnabled. Every panel is looked up fresh by type or through
 * UIManager.FindUI, and a missing panel, card or item stops the tutorial at once. It ends by
 * waiting for the EnhanceCardReq response.
 */
using System.Collections.Generic;
using DivinaMProtocol;
using Galnevia.Tutorial;
using UnityEngine;

// 147. 강화
public class ItemUpgradeTutorialScript : TutorialScript
{
    protected override System.Collections.IEnumerator OnTutorial(object data)
    {
        // @1. 메인UI 대기
        yield return new WaitForTutorialUI("4Main");

        // @2. 팝업 대기
        yield return new WaitForPopup();

        // @3. 재료 카드/아이템 id 세팅(강화대상 : 1단 브로오치리, 재료 : 레벨업 캔디)
        int targetID = 230003;
        int materialID = 5100019;

        // Data that is null or not a TutorialItem keeps the defaults. Both IDs change only when
        // needList has two or more entries. With value1 entries A and B, the target becomes A and
        // the material becomes B. A single entry changes neither ID.
        TutorialItem item = data as TutorialItem;
        if (item != null && item.needList.Count >= 2)
        {
            targetID = item.needList[0].value1;
            materialID = item.needList[1].value1;
        }

        // Input blocking is lifted only around the drama popup and set again as soon as the drama
        // closes. Long press stays off until the very end.
        TutorialManager.Instance.IsBlockUI = true;
        LongPressDetector.GlobalEnabled = false;

        // @3.5 홈바 로딩대기
        yield return new WaitForUI(UIName.HomeBar);

        // @4. 씬 리스트 화면이면 잠시 대기
        if (UIManager.Instance.CurrentPage == UIName.SceneList)
        {
            // The one-second pause happens only on the scene list page; any other page goes
            // straight on.
            yield return new WaitForSeconds(1);
        }

        TutorialManager.Instance.IsBlockUI = false;

        // @4.5. 컷신 대사
        UIManager.Instance.Popup(UIName.Drama, ConstDataUtil.GetIVariable(208));
        yield return new WaitForDrama();

        TutorialManager.Instance.IsBlockUI = true;

        // @5. 만약 메인UI로 돌아가있는 상태가 아니라면 홈버튼을 누를 것을 유도
        if (UIManager.Instance.CurrentPage != UIName.Main)
        {
            // If no home bar exists in the scene, the player cannot be guided home, so the
            // tutorial stops.
            HomeBarController homeBar = FindObjectOfType(typeof(HomeBarController)) as HomeBarController;
            if (homeBar == null)
            {
                this.Stop();
                yield break;
            }

            // 홈버튼 누를 것을 유도
            yield return new WaitForClickWithTip(homeBar.HomeBtn.gameObject, ConstDataUtil.GetTutorialTip(401));
        }

        // @6. 메인UI 대기
        yield return new WaitForUI(UIName.Main);

        // @6. 메뉴바 대기(최대 10초)
        yield return new WaitForUI(UIName.MenuBar);

        // @7. 메뉴바 이동되는지 체크
        MenuBarController menuUI = FindObjectOfType(typeof(MenuBarController)) as MenuBarController;
        if (menuUI == null)
        {
            this.Stop();
            yield break;
        }

        // The backpack click tip is issued only after this wait on the menu bar object returns.
        yield return new WaitForTweener(menuUI.gameObject, 300);
                
        // @8. <메뉴바의 가방 버튼을 누름>을 유도
        yield return new WaitForClickWithTip(menuUI.backpackBtn.gameObject,
            ConstDataUtil.GetTutorialTip(402));

        // @9. 함수리스트 대기(최대 10초)
        yield return new WaitForUI(UIName.ItemFuncList);

        // @10. <강화 버튼을 누름>을 유도
        ItemFuncListPanel itemFunc = FindObjectOfType(typeof(ItemFuncListPanel)) as ItemFuncListPanel;
        if (itemFunc == null)
        {
            this.Stop();
            yield break;
        }

        // The function list's DataProvider is cast to a ButtonListParam list and searched by
        // iCommandID. The matching entry is what DNMClickListItem is given to highlight.
        List<ButtonListParam> itemButtons = itemFunc.listView.DataProvider as List<ButtonListParam>;
        ButtonListParam buttonData = itemButtons.Find(x => x.iCommandID == 4);

        yield return new DNMClickListItem(itemFunc.listView, buttonData, 403);

        // @11. 강화버튼을 누르면 카드UI가 대기중 상태가 된다. 대기(최대 10초)
        yield return new WaitForUI(UIName.CardList);

        // @11.5. 강화대상 카드 선택을 유도
        CardListPanelController cardPanel =
            Singleton<UIManager>.Instance.FindUI(UIName.CardList, false) as CardListPanelController;

        // The target card comes from CardModule by targetID. If the player does not own it, or the
        // card list panel is absent, the tutorial stops before any tip is shown.
        CardItem targetCard = ModuleBase<CardModule>.Instance.FindCardByCardID(targetID);
        if (cardPanel == null || targetCard == null)
        {
            this.Stop();
            yield break;
        }

        yield return new DNMClickListItem(cardPanel.CardSelectorView, targetCard, 404);

        // @13. 강화UI의 대기(최대 10초)
        yield return new WaitForUI(UIName.CardStrengthen);

        // @14. <공격력 상승 아이콘 누름>을 유도
        CardStrengthenController cardStrengthPanel =
            Singleton<UIManager>.Instance.FindUI(UIName.CardStrengthen, false) as CardStrengthenController;

        if (cardStrengthPanel == null)
        {
            this.Stop();
            yield break;
        }

        // This child group is optional. If it is not found, the click-anywhere tip is skipped and
        // the flow goes straight to the attack icon.
        Transform abilityGroup = cardStrengthPanel.transform.FindChild("Group - SourceCard");
        if (abilityGroup != null)
        {
            yield return new WaitForClickAnyWithTip(abilityGroup.gameObject,
                ConstDataUtil.GetTutorialTip(405));
        }

        yield return new WaitForClickWithTip(cardStrengthPanel.strengthenATKIcon.gameObject,
            ConstDataUtil.GetTutorialTip(406));

        // @15. <추가 +버튼을 누름>을 유도
        yield return new WaitForClickWithTip(cardStrengthPanel.materialEquipment[0].CachedGameObject,
            ConstDataUtil.GetTutorialTip(409));

        // @17. 아이템 UI 대기(최대 10초)
        yield return new WaitForUI(UIName.ItemList);

        // @18. 지정된 아이템을 선택을 유도
        ItemPanelController itemPanel = Singleton<UIManager>.Instance.FindUI(UIName.ItemList, false) as ItemPanelController;
        // The material is looked up by materialID in ItemModule. A missing item or a missing item
        // panel stops the tutorial.
        BackpackItem targetItem = ModuleBase<ItemModule>.Instance.FindItemByID(materialID);
        if (targetItem == null || itemPanel == null)
        {
            this.Stop();
            yield break;
        }

        yield return new DNMClickListItem(itemPanel.ItemSelectorView, targetItem, 407);

        // @19. <확인버튼 누름>을 유도
        yield return new WaitForClickWithTip(itemPanel.confirmButton.gameObject,
            ConstDataUtil.GetTutorialTip(408));

        // @20. 강화UI 대기(최대 10초)
        yield return new WaitForUI(UIName.CardStrengthen);

        // @21. <강화 버튼을 누름>을 유도
        cardStrengthPanel = Singleton<UIManager>.Instance.FindUI(UIName.CardStrengthen, false) as CardStrengthenController;

        // The strengthen panel is fetched again after returning from the item list rather than
        // reusing the earlier reference, and it is null-checked a second time.
        if (cardStrengthPanel == null)
        {
            this.Stop();
            yield break;
        }
        // This uses the same tip ID as the item confirm step.
        yield return new WaitForClickWithTip(cardStrengthPanel.btnStrengthen.gameObject,
            ConstDataUtil.GetTutorialTip(408));

        // @22. 강화 응답
        yield return new WaitForResponse(typeof(DivinaMProtocol.Card.EnhanceCardReq));
        // After the enhance response arrives, the flow holds two more seconds before input is
        // unblocked.
        yield return new WaitForSeconds(2);

        TutorialManager.Instance.IsBlockUI = false;

        LongPressDetector.GlobalEnabled = true;
    }

    /// <summary>
    /// Only long press is restored here; IsBlockUI is not touched on termination.
    /// </summary>
    protected override void OnTerminate()
    {
        //전체 LongPress 가능하도록 셋팅
        LongPressDetector.GlobalEnabled = true;
    }
}

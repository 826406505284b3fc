/*
 * Edits the player's pocket of up to three skill slots on a cloned copy, tempPocket, which the
 * list displays. Clicking a slot opens the PocketItemList page with the current selection. When
 * that page returns a SKILL_DATA array through OnShow, SelectHandler writes it into the slots.
 * Clean empties the copy, and Confirm sends it to ItemModule and goes back. lastOption marks a
 * pending selection so the copy survives the trip to the picker page.
 */
using DivinaMProtocol;
using UnityEngine;

public class PocketPanelController : UIViewContainer
{
    private const int MAX_POCKET_NUM = 3;

    public UIListBase itemListView;
    public UIButton cleanBtn;
    public UIButton confirmBtn;

    private PocketItem tempPocket;
    private PocketItemListOption lastOption;

    public override string Title { get { return ConstDataUtil.GetUIText(47); } }

    protected override void OnShow(object info)
    {
        // The pocket is reloaded only when there is no copy, so edits kept across a visit to the
        // picker survive.
        if (tempPocket == null)
        {
            UpdatePocketHandler();
        }

        SKILL_DATA[] list = info as SKILL_DATA[];
        if (list != null)
        {
            SelectHandler(list);
        }

        // Module pocket updates replace the copy only while this view is shown; OnHide removes the
        // handler.
        ModuleBase<ItemModule>.Instance.OnPocketUpdated += UpdatePocketHandler;
    }
    protected override void OnShowLater()
    {
    }

    protected override void OnReset()
    {
        tempPocket = null;
        itemListView.DataProvider = null;
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnHide()
    {
        ModuleBase<ItemModule>.Instance.OnPocketUpdated -= UpdatePocketHandler;
        // A pending picker option means the view is hiding to open the selection page, so the copy
        // is kept; otherwise unsaved edits are dropped.
        if (lastOption == null)
        {
            tempPocket = null;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(cleanBtn.gameObject).onClick += CleanBtnClickHandler;
        UIEventListener.Get(confirmBtn.gameObject).onClick += ConfirmBtnClickHandler;
        itemListView.ItemClickEvent += ItemClickHandler;
    }

    void ItemClickHandler(object data)
    {
        lastOption = new PocketItemListOption();
        lastOption.maxSelectedNum = MAX_POCKET_NUM;
        // The clicked slot itself is not used; the picker receives the whole pocket's skill list
        // as its preselection and a limit of three.
        lastOption.selectedList = tempPocket.SkillList;
        Singleton<UIManager>.Instance.OpenNextPage(UIName.PocketItemList, lastOption);
    }

    void UpdatePocketHandler()
    {
        lastOption = null;
        // Reloading replaces any unsaved edits with a fresh clone and cancels a pending picker
        // result.
        tempPocket = ModuleBase<ItemModule>.Instance.CurrentPocket.Clone();
        itemListView.DataProvider = tempPocket.SkillList;
        itemListView.Invalidate(true);
        itemListView.Refresh(true);
    }

    void SelectHandler(SKILL_DATA[] selectedList)
    {
        // Results are accepted only after this view has opened the picker.
        if (lastOption == null || selectedList == null)
        {
            return;
        }

        int newSize = selectedList.Length;
        // Fills slots in order and clears the rest. With two selected skills, slots 0 and 1 take
        // their IDs and slot 2 is cleaned; entries beyond the third are ignored.
        for (int i = 0; i < MAX_POCKET_NUM; i++)
        {
            if (i < newSize)
            {
                tempPocket.PutAt(selectedList[i].n_ID, i);
            }
            else
            {
                tempPocket.CleanAt(i);
            }
        }

        itemListView.Invalidate(false);
        lastOption = null;
    }

    void CleanBtnClickHandler(GameObject go)
    {
        // Only the local copy is cleared; nothing is saved until confirm.
        tempPocket.CleanAll();
        itemListView.Invalidate(false);
        itemListView.Refresh(false);
    }

    void ConfirmBtnClickHandler(GameObject go)
    {
        ModuleBase<ItemModule>.Instance.CommandSavePocket(tempPocket);
        // Clearing the copy makes the next OnShow reload the pocket from ItemModule.
        tempPocket = null;
        Singleton<UIManager>.Instance.OpenPrevPage();
    }
}

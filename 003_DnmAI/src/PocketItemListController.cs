/*
 * Page for picking items from ItemModule.ListAvaiableMedicinals. OnShow takes a
 * PocketItemListOption, falling back first to the last one used and then to defaults. It fills the
 * selector, sets the removal target, the selection limit and the preselected items, and redraws
 * it. The confirm button hands the selected list to the previous page as an array through
 * UIManager.OpenPrevPage.
 */
using Galnevia.Common;

public class PocketItemListController : UIViewContainer
{
    public UIButton confirmBtn;
    public SkillDataSelector selectorView;
    public PocketDetailController pocketDetailView;
    private PocketItemListOption lastOption;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(253);
        }
    }

    protected override void OnShow(object info)
    {
        PocketItemListOption option = info as PocketItemListOption;
        if (option == null)
        {
            if (lastOption != null)
            {
                option = lastOption;
            }
            else
            {
                option = new PocketItemListOption();
            }
        }
        lastOption = option;
        // FindData searches the DataProvider, so the provider is set before the removal target and
        // preselection are resolved.
        selectorView.DataProvider = ModuleBase<ItemModule>.Instance.ListAvaiableMedicinals();
        selectorView.CleanSelection();
        selectorView.RemoveTarget = selectorView.FindData(option.removeTarget);
        // A limit above 1 enables multi-select; the default limit of 1 keeps single selection.
        selectorView.AllowMultiSelect = option.maxSelectedNum > 1;
        selectorView.MaxSelectedNum = option.maxSelectedNum;
        selectorView.Invalidate(true);
        selectorView.Refresh(true);
        // Preselection is applied after the redraw.
        if (option.selectedList != null)
        {
            foreach (int itemId in option.selectedList)
            {
                selectorView.Select(selectorView.FindData(itemId));
            }
        }
    }

    /// <summary>
    /// Expects a SKILL_DATA. It shows the detail view and pops it up with the item's n_ID.
    /// </summary>
    private void OnItemDetailInfoClick(object data)
    {
        SKILL_DATA itemData = (SKILL_DATA)data;
        NGUITools.SetActive(pocketDetailView.gameObject, true);
        Singleton<UIManager>.Instance.Popup(pocketDetailView, itemData.n_ID);
    }

    protected override void OnShowLater()
    {
    }

    protected override void OnReset()
    {
        // Reset drops the data provider; the next OnShow sets it again.
        selectorView.DataProvider = null;
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnHide()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        EventDelegate.Add(confirmBtn.onClick, ConfirmBtnClickHandler);
        // The detail view starts hidden and is shown only by OnItemDetailInfoClick.
        NGUITools.SetActive(pocketDetailView.gameObject, false);
    }

    private void ConfirmBtnClickHandler()
    {
        Singleton<UIManager>.Instance.OpenPrevPage(selectorView.SelectedList.ToArray());
    }

}

/*
 * Shows one entry per page of a UIPagelist and keeps selection synced both ways. Page changes in
 * the list move this selection, and choosing an entry here moves the list to that page. The
 * provider holds page numbers 1..TotalPage and is rebuilt only when the count differs, in the
 * Redraw after subscribing or after a data change.
 */
using System.Collections.Generic;

public class PageSelector : UIGridList
{
  public UIPagelist PageList;
  private bool isUpdateData = false;
  private bool inited = false;

  protected override void Initialize()
  {
    IsAutoHide = false;
    OnSelectionChanged += ChangeHandler;
    base.Initialize();
    inited = true;
    ListenList();
    Invalidate(false);
  }

  void OnEnable()
  {
      // Before the first Initialize, subscription is left to Initialize itself.
      if (inited) {
          ListenList();
      }
      Invalidate(false);
  }

  void OnDisable()
  {
    PageList.PageChangedEvent -= PageChangeHandler;
    PageList.OnDataProviderChaged -= DataChangeHandler;
  DataProvider = null;
    Invalidate(true);
  }

  private void ListenList()
  {
    PageList.PageChangedEvent += PageChangeHandler;
    PageList.OnDataProviderChaged += DataChangeHandler;
    isUpdateData = true;
  }

  protected override void Destroy()
  {
    OnSelectionChanged -= ChangeHandler;
    base.Destroy();
  }

  protected override void Redraw()
  {
    if (isUpdateData) {
      isUpdateData = false;
      var pageTotal = PageList.TotalPage;
      // The existing provider is reused when the page count matches.
      if (DataProvider == null || DataProvider.Count != pageTotal) {  
        var list = new List<int>(pageTotal);
        for (int i = 1; i <= pageTotal; i++) {
          list.Add(i);
        }
        dataProvider = list;
      }
      // Entries are page numbers, so page 3 of 5 selects index 2; a page not in the list gives -1.
      selectedIndex = dataProvider.IndexOf(PageList.CurrentPage);
    }
    base.Redraw();
  }

  private void DataChangeHandler()
  {
    isUpdateData = true;
    Invalidate(false);
  }

  private void PageChangeHandler()
  {
    SelectedItem = PageList.CurrentPage;
    if (SelectedItem != null)
    {
        DNMTools.PlaySound("SHARE_SOUND_04");
    }
  }

  private void ChangeHandler()
  {
    var data = (int)SelectedItem;
    // The check keeps a selection that came from the list from moving the list again.
    if (PageList.CurrentPage != data) {
      PageList.MoveToPage(data, true);
    }
  }
}

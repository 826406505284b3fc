/*
 * Drives a UIPagelist from a button: a click moves to the next, previous or numbered page. Redraw
 * enables the button only while that move would change the page. Between Initialize and Destroy,
 * it listens to page and data changes to refresh that state.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class PageButton : UIComponent
{
  public UIPagelist ListView;
  public PageType Type = PageType.NEXT;
  public int PageNumber = -1;

  private UIButton button;

  public enum PageType {
    NEXT,
    PREV,
    TO_PAGE_NUMBER
  }

  void OnClick()
  {
    if (Type == PageType.NEXT) {
      ListView.MoveToNext(true);
    } else if (Type == PageType.PREV) {
      ListView.MoveToPrevious(true);
    } else {
      ListView.MoveToPage(PageNumber, true);
    }
  }

  protected override void Initialize()
  {
    button = GetComponent<UIButton>();
    ListView.PageChangedEvent += Invalidate;
    ListView.OnDataProviderChaged += Invalidate;
    Invalidate(false);
  }

  protected override void Destroy()
  {
    ListView.PageChangedEvent -= Invalidate;
    ListView.OnDataProviderChaged -= Invalidate;
  }

  protected override void Redraw()
  {
    if (Type == PageType.NEXT) {
      // Pages run from 1 to TotalPage, so NEXT is disabled on the last page and PREV on page 1.
      button.isEnabled = ListView.CurrentPage < ListView.TotalPage;
    } else if (Type == PageType.PREV) {
      button.isEnabled = ListView.CurrentPage > 1;
    } else {
      button.isEnabled = !(ListView.CurrentPage == PageNumber);
    }
  }
}

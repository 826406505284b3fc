/*
 * Each time the view is shown, it binds LoginServerService's region list to the UIItemList and
 * shows the scroll bar only when the list holds more than ten entries. The other lifecycle hooks
 * do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RegionListController : UIViewContainer
{
    public UIItemList listView;
    public GameObject scrollviewBar;

    public override string Title
    {
        get { return string.Empty; }
    }

    protected override void OnShow(object info)
    {
        UpdateInfo();
    }

    private void SetListView(IList list)
    {

        if (listView != null)
        {
            // The service's list object itself is bound, then invalidated and refreshed, so the
            // rows show its current contents.
            listView.DataProvider = list;
            listView.Invalidate(true);
            listView.Refresh(true);
        }

    }

    public void UpdateInfo()
    {
        // With 10 regions the bar stays hidden, and with 11 it shows.
        if (LoginServerService.Instance.ListRegion.Count > 10)
            scrollviewBar.SetActive(true);
        else
            scrollviewBar.SetActive(false);
        SetListView(LoginServerService.Instance.ListRegion);
    }

    protected override void OnShowLater()
    {
    }

    protected override void OnHide()
    {
    }

    protected override void OnHideLater()
    {
    }

    protected override void OnReset()
    {
    }
}

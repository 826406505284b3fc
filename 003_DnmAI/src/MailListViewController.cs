/*
 * Creates mail rows as children of listView from listViewItemPrefab and tracks them in listMail,
 * so ClearData can destroy them all. NumberOfItems reports that count, while ItemAtIndex returns
 * null for every index.
 */
using System.Collections.Generic;
using DivinaMProtocol.Common;

public class MailListViewController : UIListViewController
{

    List<MailListViewItem> listMail = new List<MailListViewItem>();
    public UIGrid uiGrid;

    public override UIListViewItem ItemAtIndex(int index)
    {
        return null;
    }

    public override void ClearData()
    {
        foreach (MailListViewItem item in listMail)
        {
            NGUITools.Destroy(item.gameObject);
        }
        listMail.Clear();
        base.ClearData();
    }


    public override int NumberOfItems()
    {
        return listMail.Count;
    }

    public void AddMail(MailInfo mail, bool IsNew)
    {
        // A null mail adds no row.
        if (mail == null)
        {
            return;
        }
        MailListViewItem tmpItem = NGUITools.AddChild(listView.gameObject, listViewItemPrefab).GetComponent<MailListViewItem>();
        if (tmpItem != null)
        {
            listMail.Add(tmpItem);
            tmpItem.SetData(mail, IsNew);
        }
    }

}

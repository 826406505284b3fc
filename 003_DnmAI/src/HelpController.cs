/*
 * Builds the top help menu: one button per distinct group found in the HELP table, labelled from
 * HELP_GROUP_TIP, in the order each group first appears. Clicking a button opens the Help_Sub page
 * with the group id as its argument. OnShow marks the list panel's widgets static while the
 * catalog is built, and OnShowLater clears that flag.
 */
using System.Collections.Generic;
using Galnevia.Common;

public class HelpController : UIViewContainer
{
    public UIList helpListView;

    protected override void Awake()
    {
        base.Awake();
        helpListView.ItemClickEvent += OnButtonClick;
    }

    protected override void OnShow(object info)
    {
        helpListView.Panel.widgetsAreStatic = true;
        CreateMainCatalog();
    }

    protected override void OnShowLater()
    {
        helpListView.Panel.widgetsAreStatic = false;
    }

    public void CreateMainCatalog()
    {
        List<HELP> rows = ConstDataUtil.DataReader.GetTable("HELP").ListRows<HELP>();
        List<int> listGroupId = new List<int>();
        foreach (HELP row in rows)
        {
            // Contains keeps first-seen order; for example, rows with groups 2, 1, 2, 3 give the
            // buttons 2, 1, 3.
            if (!listGroupId.Contains(row.n_GROUP))
            {
                listGroupId.Add(row.n_GROUP);
            }
        }

        // When no groups are found, the list keeps the DataProvider it already had.
        if(listGroupId.Count <= 0)
        {
            return;
        }

        List<ButtonListParam> listParam = new List<ButtonListParam>(listGroupId.Count);
        foreach (int tipsId in listGroupId)
        {
            HELP_GROUP_TIP helpTip = ConstDataReader.Instance.GetRow<HELP_GROUP_TIP>("HELP_GROUP_TIP", tipsId);
            // A group without a HELP_GROUP_TIP row gets no button.
            if (helpTip == null)
            {
                continue;
            }

            ButtonListParam param         = new ButtonListParam();
            param.buttonText              = helpTip.s_GROUP_TITLE;
            // iCommandID carries the group id, and OnButtonClick casts the clicked object to int
            // before passing it to Help_Sub.
            param.iCommandID              = tipsId;
            listParam.Add(param);
        }

        helpListView.DataProvider         = listParam;
        helpListView.Invalidate(true);
        helpListView.Refresh(true);
    }

    void OnButtonClick(object obj)
    {
        if (obj != null)
        {
            Singleton<UIManager>.Instance.OpenNextPage(UIName.Help_Sub, (int)obj);
        }
    }

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(378);
        }
    }
}

/*
 * Lists the help topics of one group. OnShow stores the group id that is passed in, or keeps the
 * previous one when none is given. It then adds a button for each HELP row in that group that has
 * a HELP_TIP row, labelled with the tip's title. Because Title is empty, OnShowLater puts the
 * group title from HELP_GROUP_TIP on the title bar. Clicking a button opens Help_Content with the
 * HELP row id, which that page uses as its HELP_TIP key.
 */
using System.Collections.Generic;
using Galnevia.Common;

public class HelpSubController : UIViewContainer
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
        if(info != null)
        {
            SubIndex = (int) info;
        }
        CreateSubCatalog();
    }

    protected override void OnShowLater()
    {
        DataRow helpTip = ConstDataReader.Instance.GetRow("HELP_GROUP_TIP", SubIndex);
        if(helpTip != null)
        {
            TitleBarController title = Singleton<UIManager>.Instance.FindUI(UIName.Title, false) as TitleBarController;
            if(title != null)
            {
                title.SetTitle(helpTip.Field<string>("s_GROUP_TITLE"));
            }
        }
        helpListView.Panel.widgetsAreStatic = false;
    }

    public void CreateSubCatalog()
    {
        List<HELP> rows = ConstDataUtil.DataReader.GetTable("HELP").ListRows<HELP>();

        List<ButtonListParam> listParam = new List<ButtonListParam>();
        foreach (HELP helpRow in rows)
        {
            // Rows keep table order, and a group with no matching rows yields an empty list.
            if (helpRow.n_GROUP == SubIndex)
            {
                HELP_TIP tipRow = ConstDataReader.Instance.GetRow<HELP_TIP>("HELP_TIP", helpRow.n_ID);
                if (tipRow == null)
                {
                    continue;
                }

                ButtonListParam param = new ButtonListParam();
                param.buttonText  = tipRow.s_TITLE;
                param.iCommandID  = helpRow.n_ID;
                listParam.Add(param);
            }
        }

        helpListView.DataProvider = listParam;
    }

    void OnButtonClick(object obj)
    {
        if (obj != null)
        {
            Singleton<UIManager>.Instance.OpenNextPage(UIName.Help_Content, (int)obj);
        }
    }

    /// <summary>
    /// This stays 0 if the page is first shown with no argument.
    /// </summary>
    private int SubIndex;

    public override string Title
    {
        get
        {
            return string.Empty;
        }
    }
}

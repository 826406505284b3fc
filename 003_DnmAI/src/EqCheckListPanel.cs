/*
 * Shows the equipment check list popup. OnShow binds a List<EqCheckData> to the grid and refreshes
 * it, the close button closes the popup, and OnHideLater cleans the grid and drops its data, so
 * each showing starts from the list it is given.
 */
using UnityEngine;
using System.Collections.Generic;
using DivinaMProtocol;

public class EqCheckListPanel : UIViewContainer
{
    public UIButton m_BtnClose;
    public UIGridList m_ListView;

    public List<EqCheckData> m_DataList;

    public override string Title
    {
        get { return ConstDataUtil.GetUIText(275); }
    }

    protected override void Awake()
    {
        base.Awake();

        if (m_BtnClose != null)
        {
            UIEventListener.Get(m_BtnClose.gameObject).onClick += DoClose;
        }
    }

    protected override void OnShow(object info)
    {
        if (m_ListView == null)
        {
            return;
        }
        // If info is not a list of EqCheckData, the grid keeps whatever it showed before.
        List<EqCheckData> Data = info as List<EqCheckData>;

        if (Data == null)
        {
            return;
        }

        m_ListView.DataProvider = Data;
        m_ListView.Invalidate(true);
        m_ListView.Refresh(true);
    }

    protected override void OnShowLater()
    {

    }

    protected override void OnHide()
    {

    }

    protected override void OnReset()
    {

    }

    public void DoClose(GameObject BtnObj)
    {
        Singleton<UIManager>.Instance.Close(UIName.EquipmentCheckList, true);
    }
    protected override void OnHideLater()
    {
        if (m_ListView != null)
        {
            m_ListView.Clean();
            m_ListView.DataProvider = null;
        }
    }
}

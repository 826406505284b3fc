/*
 * Confirmation dialog comparing the currently equipped item with a candidate. OnShow (or Redraw)
 * stores the EqCheckData, and UpdateInfo fills the From, To and Empty renderers. It then colours
 * the candidate's attribute by comparing the numbers each renderer parsed from its label. OK hands
 * the candidate back to the previous page and closes; Cancel only closes.
 */
using DivinaMProtocol;
using UnityEngine;


public class EquipmentCheckPanel : UIView
{
    public UIButton m_BtnOK;
    public UIButton m_BtnCancel;

    public EqItemRenderer m_EqItemRendererFrom;
    public EqItemRenderer m_EqItemRendererTo;
    public EqItemRenderer m_EqItemRendererEmpty;

    public EqCheckData m_RefData;
    protected override void Awake()
    {
        base.Awake();
        if (null != m_BtnOK)
        {
            // Listeners are registered once in Awake; OK and Cancel both end by closing the
            // EquipmentCheck view.
            UIEventListener.Get(m_BtnOK.gameObject).onClick += DoEqCmd;
        }
        if (null != m_BtnCancel)
        {
            UIEventListener.Get(m_BtnCancel.gameObject).onClick += DoClose;
        }
    }

    public void Redraw(object info)
    {
        OnShow(info);
    }

    protected override void OnShow(object info)
    {
        IsCloseable = false;
        // A non-EqCheckData argument yields null, and UpdateInfo then leaves the renderers
        // untouched.
        m_RefData = info as EqCheckData;
        UpdateInfo();
    }

    private void BlackMaskClickHandler()
    {
        UIManager.Instance.Close(this);
    }

    public virtual void UpdateInfo()
    {
        if (null == m_RefData)
        {
            return ;
        }
        // An absent item or an ID of 0 or below shows the Empty renderer with the slot's
        // placeholder background in place of From.
        if (null == m_RefData.m_ItemFrom || m_RefData.m_ItemFrom.ItemID <= 0)
        {
            if (null != m_EqItemRendererFrom)
            {
                m_EqItemRendererFrom.ActiveGameObj(false);
            }
            if (null != m_EqItemRendererEmpty)
            {
                m_EqItemRendererEmpty.ActiveGameObj(true);
                m_EqItemRendererEmpty.ChangeBackground(m_RefData.m_eItemType);
            }
        }
        else
        {
            if (null != m_EqItemRendererEmpty)
            {
                m_EqItemRendererEmpty.ActiveGameObj(false);
            }
            if (null != m_EqItemRendererFrom)
            {
                m_EqItemRendererFrom.ActiveGameObj(true);
            }
            
        }

        int nAttrFrom = 0;
        int nAttrTo = 0;

        int nItemSortType = m_RefData.m_nItemSortType;
        // This check is only for null, so a From item with ID 0 is still drawn into the hidden
        // renderer, and its label still supplies nAttrFrom.
        if (null != m_RefData.m_ItemFrom)
        {
            if (null != m_EqItemRendererFrom)
            {
                m_EqItemRendererFrom.UpdateItem(m_RefData.m_ItemFrom, Color.white, nItemSortType);
                nAttrFrom = m_EqItemRendererFrom.AttrValue;
            }
        }

        if (null != m_RefData.m_ItemTo)
        {
            if (null != m_EqItemRendererTo)
            {
                m_EqItemRendererTo.UpdateItem(m_RefData.m_ItemTo, Color.white, nItemSortType);
                nAttrTo = m_EqItemRendererTo.AttrValue;
                // Candidate text turns green when higher and red when lower, and stays white when
                // equal; e.g. From 120 against To 150 gives green. With no From item nAttrFrom
                // stays 0, so any positive candidate value is green.
                if (nAttrTo > nAttrFrom)
                {
                    m_EqItemRendererTo.ChangeAttr(m_RefData.m_ItemTo, Color.green, nItemSortType);
                }
                if (nAttrTo < nAttrFrom)
                {
                    m_EqItemRendererTo.ChangeAttr(m_RefData.m_ItemTo, Color.red, nItemSortType);
                }
            }            
        }
    }

    protected virtual void DoClose(GameObject go)
    {
        UIManager.Instance.Close(UIName.EquipmentCheck);
    }

    protected virtual void DoEqCmd(GameObject go)
    {
        // The previous page receives a one-element array holding only the candidate; with no
        // candidate it gets nothing and the dialog just closes.
        if (null != m_RefData.m_ItemTo)
        {
            BackpackItem[] equipsChanged = new BackpackItem[1];
            equipsChanged[0] = m_RefData.m_ItemTo;
            UIManager.Instance.OpenPrevPage(equipsChanged);
        }


        UIManager.Instance.Close(UIName.EquipmentCheck);
    }
}

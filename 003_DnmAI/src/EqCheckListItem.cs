/*
 * Shows one entry of the equipment check list: it passes its EqCheckData to its embedded
 * EqCheckPanelInList and gives that panel the owning UIGridList, which the panel uses to rearrange
 * the other entries when it closes.
 */
using UnityEngine;
using DivinaMProtocol;

public class EqCheckListItem : AbstractItemRenderer
{

    protected EqCheckData m_ParamData;
    public EqCheckPanelInList m_EqPanelController;
    public TweenPosition m_TwPos;

    protected override void Initialize()
    {
        Invalidate(false);
    }

    public override object Data
    {
        set
        {
            // A value that is not EqCheckData leaves m_ParamData null, and Redraw then does
            // nothing.
            m_ParamData = value as EqCheckData;
            base.Data = m_ParamData;
        }
    }

    protected override void Redraw()
    {
        if (m_ParamData != null)
        {
            if (listView != null)
            {
                m_EqPanelController.m_ItemList = listView as UIGridList;
            }

            m_EqPanelController.Redraw(m_ParamData);
        }
        else
        {
            return;
        }
    }

    private void OnClickButton()
    {

    }

    protected override void Destroy()
    {

    }
}

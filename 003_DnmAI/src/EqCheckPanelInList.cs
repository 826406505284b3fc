/*
 * Shows one equipment comparison inside the check list: the current item (From) beside the
 * candidate (To), with To's attribute drawn green when it is higher and red when it is lower. OK
 * closes this entry and then sends an equip command for the card shown in the card detail UI;
 * Cancel only closes it. Closing hides the matching entry and tweens each entry after it up into
 * the previous fixed Y slot. It also moves that entry's data to the end of the grid's list and
 * closes the whole list once no entry is still active.
 */
using UnityEngine;
using DivinaMProtocol;
using System.Collections.Generic;

public class EqCheckPanelInList : MonoBehaviour
{
    public UIButton m_BtnOK;
    public UIButton m_BtnCancel;

    public EqItemRenderer m_EqItemRendererFrom;
    public EqItemRenderer m_EqItemRendererTo;
    public EqItemRenderer m_EqItemRendererEmpty;

    public EqCheckData m_RefData;

    public UIGridList m_ItemList;
    /// <summary>
    /// Fixed local Y positions for the first five slots, filled in Awake; entries that would move
    /// to a later slot are not tweened.
    /// </summary>
    [HideInInspector]
    protected List<float> m_ListUIPosY;

    private void Awake()
    {
        if (m_BtnOK != null)
        {
            UIEventListener.Get(m_BtnOK.gameObject).onClick += OnOK;
        }
        if (m_BtnCancel != null)
        {
            UIEventListener.Get(m_BtnCancel.gameObject).onClick += OnCancel;
        }

        m_ListUIPosY = new List<float>();

        m_ListUIPosY.Add(0);
        m_ListUIPosY.Add(-190);
        m_ListUIPosY.Add(-380);
        m_ListUIPosY.Add(-570);
        m_ListUIPosY.Add(-750);

    }

    public void Redraw(object info)
    {
        OnShow(info);
    }

    protected void OnShow(object info)
    {
        m_RefData = info as EqCheckData;

        UpdateInfo();
    }

    public virtual void UpdateInfo()
    {
        if (m_RefData == null)
        {
            return;
        }

        // A missing current item, or one with ItemID 0 or less, shows the empty placeholder with a
        // background for the entry's item type.
        if (m_RefData.m_ItemFrom == null || m_RefData.m_ItemFrom.ItemID <= 0)
        {
            if (m_EqItemRendererFrom != null)
            {
                m_EqItemRendererFrom.ActiveGameObj(false);
            }
            if (m_EqItemRendererEmpty != null)
            {
                m_EqItemRendererEmpty.ActiveGameObj(true);
                m_EqItemRendererEmpty.ChangeBackground(m_RefData.m_eItemType);
            }
        }
        else
        {
            if (m_EqItemRendererEmpty != null)
            {
                m_EqItemRendererEmpty.ActiveGameObj(false);
            }

            if (m_EqItemRendererFrom != null)
            {
                m_EqItemRendererFrom.ActiveGameObj(true);
            }
        }


        // With AttrFrom 120 and AttrTo 150, To is redrawn green; equal values keep the white set
        // by UpdateItem.
        int AttrFrom = 0;
        int AttrTo = 0;
        int AttrSort = m_RefData.m_nItemSortType;

        // data
        if (m_RefData.m_ItemFrom != null && m_EqItemRendererFrom != null)
        {
            m_EqItemRendererFrom.UpdateItem(m_RefData.m_ItemFrom, Color.white, AttrSort);
            AttrFrom = m_EqItemRendererFrom.AttrValue;
        }

        if (m_RefData.m_ItemTo != null && m_EqItemRendererTo != null)
        {
            m_EqItemRendererTo.UpdateItem(m_RefData.m_ItemTo, Color.white, AttrSort);
            AttrTo = m_EqItemRendererTo.AttrValue;

            if (AttrTo > AttrFrom)
            {
                m_EqItemRendererTo.ChangeAttr(m_RefData.m_ItemTo, Color.green, AttrSort);
            }

            if (AttrTo < AttrFrom)
            {
                m_EqItemRendererTo.ChangeAttr(m_RefData.m_ItemTo, Color.red, AttrSort);
            }
        }
    }

    /// <summary>
    /// DoClose runs first, so the list is already rearranged when the equip command is sent.
    /// </summary>
    protected void OnOK(GameObject go)
    {
        DoClose();
        DoEqCmd();
    }

    protected void OnCancel(GameObject go)
    {
        DoClose();
    }

    protected void DoEqCmd()
    {
        // hide 
        NGUITools.SetActive(gameObject, false);

        // The command is sent only if the card detail UI is found; either way this panel is
        // already hidden.
        CardDetailPanelController CardDetailController = Singleton<UIManager>.Instance.FindUI(UIName.MyCardDetail, false) as CardDetailPanelController;
        if (CardDetailController != null)
        {
            ModuleBase<CardModule>.Instance.CommandEquip(CardDetailController.Data, m_RefData.m_ItemTo, CardDetailPanelController.NotifyEqDataUpdate);
        }
    }

    /// <summary>
    /// Without a grid or a list of EqCheckData, nothing is rearranged and the panel stays open.
    /// </summary>
    protected void DoClose()
    {
        if (m_ItemList == null)
        {
            return;
        }

        List<EqCheckData> refListItem = m_ItemList.DataProvider as List<EqCheckData>;
        if (refListItem == null)
        {
            return;
        }

        // find Max 一個從0開始，且 listItem actor 不為 null
        int nCountItemDataList = 0;

        // Entries are matched by the ItemID of their To item. The loop stops at the first matching
        // entry; if none matches, the index left is the last one whose cell is active, or 0.
        for (int i = 0; i < refListItem.Count; i++)
        {
            if (refListItem[i] == null)
            {
                continue;
            }

            // 把相同的裝備ICON 紀錄下來(後面會消除)
            EqCheckListItem ListItemTemp = m_ItemList.FindItemRendererByData(refListItem[i]) as EqCheckListItem;
            if (ListItemTemp == null)
            {
                continue;
            }

            // Entries whose To item has the same ItemID as this panel's are treated as the same
            // equipment.
            int nTemp = ListItemTemp.m_EqPanelController.m_RefData.m_ItemTo.ItemID;
            if (!NGUITools.GetActive(ListItemTemp))
            {
                // 為空的ICON，判斷紀錄原本裝備
                if (m_RefData.m_ItemTo.ItemID == nTemp)
                {
                    // 避免後來有未幫裝備跑出來
                    nCountItemDataList = i;
                    break;
                }
            }
            else
            {
                // 有裝備紀錄起始位置
                nCountItemDataList = i;

                // 把相同裝備移除
                if (m_RefData.m_ItemTo.ItemID == nTemp)
                {
                    NGUITools.SetActive(ListItemTemp.gameObject, false);
                    break;
                }
            }
        }

        // Remove 後，從它的下一個index開始，重新排序 往前 index 移動
        int nMoveItem = nCountItemDataList + 1;
        // Each entry after the removed one moves up one slot: with the entry at index 1 removed
        // from four, entries 2 and 3 tween to -190 and -380. If the removed entry's renderer
        // cannot be found, no entries move.
        for (int i = nMoveItem; i < refListItem.Count; ++i)
        {
            // range
            if (nCountItemDataList < 0 || nCountItemDataList >= m_ListUIPosY.Count)
            {
                continue;
            }

            // tw start cellItem
            EqCheckListItem ListItemTempFrom = m_ItemList.FindItemRendererByData(refListItem[nCountItemDataList]) as EqCheckListItem;
            if (ListItemTempFrom == null)
            {
                break;
            }

            // end pos
            int nCountTwTo = i - 1;

            // range
            if (nCountTwTo < 0 || nCountTwTo >= m_ListUIPosY.Count)
            {
                continue;
            }

            // tw end cellItem
            EqCheckListItem ListItemTempTo = m_ItemList.FindItemRendererByData(refListItem[i]) as EqCheckListItem;
            if (ListItemTempTo == null)
            {
                continue;
            }

            // tw end cellItem 移動到 start cellItem's pos
            TwPosActorUI(ListItemTempTo, m_ListUIPosY[nCountTwTo]);
        }

        // 搬移被移除的資料到清單最後
        EqCheckData RefRemoveTemp = refListItem[nCountItemDataList];
        // Removing the entry and appending it puts the data in the same order as the shifted
        // cells, with the hidden entry last.
        refListItem.RemoveAt(nCountItemDataList);
        refListItem.Add(RefRemoveTemp);

        // 窗口關掉
        NGUITools.SetActive(gameObject, false);

        // 關掉視窗
        // 檢查是否當前沒有 active ListItem
        bool bHaveActive = false;
        // Once no cell in the grid is active, the whole check list closes.
        for (int i = 0; i < m_ItemList.ItemRendererNum; i++)
        {
            AbstractItemRenderer item = m_ItemList.FindItemRenderer(i);
            if (item == null)
            {
                continue;
            }

            if (NGUITools.GetActive(item.CachedGameObject))
            {
                bHaveActive = true;
                break;
            }
        }

        if (!bHaveActive)
        {
            Singleton<UIManager>.Instance.Close(UIName.EquipmentCheckList, false);
        }
    }

    // pos - EasyTween component EqCheckListItem
    public void TwPosActorUI(EqCheckListItem GetListItem, float fY)
    {
        if (GetListItem == null)
        {
            return;
        }

        if (GetListItem.m_TwPos == null)
        {
            return;
        }

        TweenPosition twPos = GetListItem.m_TwPos as TweenPosition;
        // The tween keeps the cell's x and z and changes only y. ResetToBeginning makes it restart
        // from the current position even if it has played before.
        twPos.from = GetListItem.CachedTransform.localPosition;
        twPos.to = new Vector3(GetListItem.gameObject.transform.localPosition.x, fY, GetListItem.CachedTransform.localPosition.z);

        twPos.ResetToBeginning();
        twPos.PlayForward();
    }
}

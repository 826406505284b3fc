/*
 * Holds the adventurer data for ComradeListItem rows and adds a list mode, a role filter and five
 * descending sort orders. ListType is read by each item during its Redraw. SortList reorders the
 * provider list in place by the chosen stat. UpdateListView keeps only entries that have a leader
 * card whose role shares a bit with RoleFilter.
 */
using UnityEngine;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using System;

public class ComradeSelector : SelectorBase<AdventurerInfo, SelectorOption>
{
    private ComradeListItem.ComradeListType listType;

    public ComradeListItem.ComradeListType ListType
    {
        get
        {
            return listType;
        }
        set
        {
            // Each assignment, even of the same value, invalidates and refreshes so items redraw
            // in the new mode.
            listType = value;
            Invalidate(false);
            Refresh(false);
        }
    }

    private RoleType roleFilter = RoleType.ALL;

    public RoleType RoleFilter
    {
        get
        {
            return roleFilter;
        }
        set
        {
            // An unchanged filter returns early. A new one sets isUpdateList and invalidates so
            // the filter is applied again.
            if (roleFilter == value)
            {
                return;
            }
            roleFilter = value;
            isUpdateList = true;
            Invalidate(false);
        }
    }

    protected override void SortList()
    {
        // Sorting works in place on the provider, which must be a List<AdventurerInfo>.
        List<AdventurerInfo> list = dataProvider as List<AdventurerInfo>;

        switch ((ComradeListItem.ComradeSortType)sortType)
        {
            case ComradeListItem.ComradeSortType.ATTACK:
                {
                    // Each comparison is y minus x, so higher values come first. For example,
                    // attacks 300 and 500 order as 500, 300. Every comparison builds two fresh
                    // CardItems from the leader card infos.
                    list.Sort((x, y) => CardItem.CreateCardItem(y.m_leaderCardInfo).Attack - CardItem.CreateCardItem(x.m_leaderCardInfo).Attack);
                    break;
                }
            case ComradeListItem.ComradeSortType.DEFENCE:
                {
                    list.Sort((x, y) => CardItem.CreateCardItem(y.m_leaderCardInfo).Defence - CardItem.CreateCardItem(x.m_leaderCardInfo).Defence);
                    break;
                }
            case ComradeListItem.ComradeSortType.HEALTHPOINT:
                {
                    list.Sort((x, y) => CardItem.CreateCardItem(y.m_leaderCardInfo).HealthPoint - CardItem.CreateCardItem(x.m_leaderCardInfo).HealthPoint);
                    break;
                }
            case ComradeListItem.ComradeSortType.LEVEL:
                {
                    list.Sort((x, y) => CardItem.CreateCardItem(y.m_leaderCardInfo).Level - CardItem.CreateCardItem(x.m_leaderCardInfo).Level);
                    break;
                }
            case ComradeListItem.ComradeSortType.RANK:
                {
                    // RANK orders by player level rather than by any card stat.
                    list.Sort((x, y) => y.m_nPlayerLevel - x.m_nPlayerLevel);
                    break;
                }
        }
    }

    protected override List<AdventurerInfo> UpdateListView(List<AdventurerInfo> source)
    {
        List<AdventurerInfo> result = new List<AdventurerInfo>();
        if (source != null)
        {
            foreach (AdventurerInfo sourceItem in source)
            {
                // Entries without a leader card are dropped before the role test.
                if (sourceItem.m_leaderCardInfo == null)
                {
                    continue;
                }
                CardItem card = CardItem.CreateCardItem(sourceItem.m_leaderCardInfo);
                // An entry passes when the bitwise AND of the filter and the card role is
                // non-zero. A null source gives an empty list.
                if (card != null && Convert.ToBoolean((int)(roleFilter & card.Role)))
                {
                    result.Add(sourceItem);
                }
            }
        }
        return result;
    }
}

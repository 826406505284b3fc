/*
 * Filters and sorts the workshop recipe list. Changing the type or role filter marks the list for
 * rebuilding and invalidates the view. UpdateListView keeps only the items that pass both filters,
 * and SortList orders the result by the selected stat.
 */
using System.Collections.Generic;
using DivinaMProtocol;

public class WorkShopItemSelector : SelectorBase<WorkshopItem, SelectorOption>
{
    private BackpackFilter typeFilter;

    public BackpackFilter TypeFilter
    {
        get { return typeFilter; }
        set
        {
            // Setting the same filter again is ignored, which avoids a needless rebuild.
            if (typeFilter == value)
            {
                return;
            }

            typeFilter = value;
            // Setting isUpdateList asks the base selector to run UpdateListView again, not just
            // redraw.
            isUpdateList = true;
            this.Invalidate(false);
        }
    }

    private RoleType roleFilter;

    public RoleType RoleFilter
    {
        get { return roleFilter; }
        set
        {
            if (this.roleFilter == value)
            {
                return;
            }

            roleFilter = value;
            isUpdateList = true;
            this.Invalidate(false);
        }
    }

    protected override void SortList()
    {
        List<WorkshopItem> list = (List<WorkshopItem>)this.dataProvider;
        // Each comparer subtracts x's stat from y's, so the highest comes first. With attack 80
        // and 120, it returns 40 and the 120 item is placed first. Other sort types leave the
        // order unchanged.
        switch ((ItemModule.ItemSortType)this.SortType)
        {
            case ItemModule.ItemSortType.ATTACK_HIGHTOLOW:
                list.Sort((x, y) => { return y.itemDataRef.n_MODIFY_ATK - x.itemDataRef.n_MODIFY_ATK; });
                break;
            case ItemModule.ItemSortType.DEFENCE_HIGHTOLOW:
                list.Sort((x, y) => { return y.itemDataRef.n_MODIFY_DEF - x.itemDataRef.n_MODIFY_DEF; });
                break;
            case ItemModule.ItemSortType.HP_HIGHTOLOW:
                list.Sort((x, y) => { return y.itemDataRef.n_MODIFY_HP - x.itemDataRef.n_MODIFY_HP; });
                break;
        }

    }

    protected override List<WorkshopItem> UpdateListView(List<WorkshopItem> source)
    {
        List<WorkshopItem> list = new List<WorkshopItem>();
        if (source != null)
        {
            foreach (WorkshopItem item in source)
            {
                // A null type filter lets every item type through.
                if (typeFilter != null && !typeFilter.Contains((ItemType)item.itemDataRef.n_TYPE))
                {
                    continue;
                }

                // Role is a bit mask. ALL skips the check; otherwise an item is dropped when its
                // Role has no bit in common with the filter.
                if (roleFilter != RoleType.ALL && ((byte)(roleFilter & item.Role)) == 0)
                {
                    continue;
                }

                list.Add(item);
            }
        }

        return list;
    }
}

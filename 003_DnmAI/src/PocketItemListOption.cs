/*
 * Defaults for PocketItemListController: nothing preselected, removal target 0 and a single
 * selectable item.
 */
using System.Collections.Generic;

public class PocketItemListOption
{
    public int removeTarget;
    public List<int> selectedList;
    public int maxSelectedNum = 1;
}

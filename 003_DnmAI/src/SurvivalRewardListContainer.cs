/*
 * List view for survival rewards that keeps its rows in a dictionary keyed by reward row ID rather
 * than in indexed items, so ItemAtIndex always returns null and the item count is the dictionary's
 * size. AddReward creates rows under the list view, ClearData destroys them, and ResetPosition
 * lays the grid out again.
 */
using UnityEngine;
using System.Collections.Generic;

internal class SurvivalRewardListContainer : UIListViewController
{
    public UIGrid uiGrid;
    private Dictionary<int, SurvivalRewardListItem> dicReward = new Dictionary<int, SurvivalRewardListItem>();

    public override UIListViewItem ItemAtIndex(int index)
    {
        return null;
    }

    public override void ClearData()
    {
        // Destroys every tracked row before clearing the dictionary, so a later AddReward can
        // reuse the same IDs.
        foreach (KeyValuePair<int, SurvivalRewardListItem> item in dicReward)
        {
            NGUITools.Destroy(item.Value.gameObject);
        }
        dicReward.Clear();

        base.ClearData();
    }

    public override int NumberOfItems()
    {
        return dicReward.Count;
    }

    public void AddReward(SURVIVE_GIFT data, bool showPlayerInfo)
    {
        // Rows with no positive reward value or no positive threshold are skipped. Dictionary.Add
        // throws if the same n_ID is added twice without a ClearData in between.
        if (data.n_VALUE1 <= 0 || data.n_TOTAL_NUMBER <= 0)
        {
            return;
        }
        SurvivalRewardListItem item = NGUITools.AddChild(listView.gameObject, listViewItemPrefab).GetComponent<SurvivalRewardListItem>();       
        if (item != null)
        {
            dicReward.Add(data.n_ID, item);
            item.SetData(data);
        }
    }

    public void ResetPosition()
    {
        if (uiGrid != null)
        {
            // Lays the grid out at once and is called after all rows have been added.
            uiGrid.Reposition();
        }
    }
}

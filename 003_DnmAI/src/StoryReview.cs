/*
 * Holds the story scenes tied to one stage and replays them one after another from a button.
 * SetData builds the drama ID list once, including the world's opening drama when the stage is the
 * first in its world, and hooks up the button. ShowDrama pops up each drama with itself as the
 * completion callback, advancing currentDramaIndex until the list runs out and then resetting it
 * to -1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StoryReview : MonoBehaviour
{
    public UIButton playButton;

    private List<int> dramaIDList;
    private int currentDramaIndex = -1;
    
    /// <summary>
    /// 設定用哪個stageID進行顯示
    /// 並進行必要資料整理
    /// </summary>
    /// <param name="nStageID"></param>
    public void SetData(int nStageID)
    {
        if (nStageID <= 0)
            return;

        if (dramaIDList == null)
        {
            dramaIDList = new List<int>();
        }
        else
        {
            // Later calls only reactivate the mark, so the list and button hook from the first
            // stage ID remain whatever ID is passed.
            gameObject.SetActive(true);
            return;
        }
        STAGE entity = ConstDataUtil.GetRowData<STAGE>(ConstDataTables.STAGE, nStageID);
        if (entity == null)
            return;

        int nWorldID = ModuleBase<WorldModule>.Instance.GetWorldIDByStageID(nStageID);
        int nFirstStageID = ModuleBase<WorldModule>.Instance.GetFirstStageIDByWorldID(nWorldID);
        if (nStageID == nFirstStageID)
        {
            int dramaID = ModuleBase<DramaModule>.Instance.GetWorldDramaIDByWorldID(nWorldID);
            if (dramaID > 0)
            {
                dramaIDList.Add(dramaID);
            }
        }
        if (entity.n_STORY_UNLOCK_ID > 0)
        {
            dramaIDList.Add(entity.n_STORY_UNLOCK_ID);
        }
        if (entity.n_STORY_ID > 0)
        {
            dramaIDList.Add(entity.n_STORY_ID);
        }
        if (entity.n_STORY_END_ID > 0)
        {
            dramaIDList.Add(entity.n_STORY_END_ID);
        }
        EventDelegate.Add(playButton.onClick, new EventDelegate.Callback(ShowDrama));

        gameObject.SetActive(true);
    }

    /// <summary>
    /// 依序顯示劇情
    /// </summary>
    void ShowDrama()
    {
        if (dramaIDList == null || dramaIDList.Count <= 0)
            return;

        // After the last drama, the index resets so the next press starts again from the first.
        if (currentDramaIndex >= dramaIDList.Count - 1)
        {
            currentDramaIndex = -1;
            return;
        }

        for (int i = 0; i < dramaIDList.Count; ++i)
        {
            if (currentDramaIndex >= i)
                continue;
            var dramaID = dramaIDList[i];
            if (dramaID <= 0)
                continue;
            DramaShowData data = new DramaShowData();
            data.dramaID = ConstDataUtil.FullToHalf(dramaID);
            data.completeCallback = ShowDrama;
            Singleton<UIManager>.Instance.Popup(UIName.Drama, data, false, false, false);
            // Example: with three IDs, a press shows index 0, its completion shows 1, then 2, and
            // the following completion resets the index to -1.
            currentDramaIndex = i;
            return;
        }

        currentDramaIndex = -1;
    }
}

/*
 * Shows a stage dictionary as rows in a list view. ItemAtIndex builds one StageListViewItem per
 * index, showing cost, stage count, name, note and a "new" mark. A click checks the daily limit
 * through WorldModule, then DoBattle stores the chosen stage for the battle scene and loads the
 * next scene.
 */
using System.Collections.Generic;
using UnityEngine;

using Galnevia.Common;
using DivinaMProtocol.Battle;

public class StageListViewController : UIListViewController
{
    /// <summary>
    /// Static, so every instance shares it; while it is true, clicks are ignored.
    /// StageListController.Show resets it to false.
    /// </summary>
    public static bool bIsSelect = false;

    int nClickIndex = 0;

    Dictionary<int, STAGE> Stage = new Dictionary<int, STAGE>();

    public override UIListViewItem ItemAtIndex(int index)
    {
        StageListViewItem viewItem = NGUITools.AddChild(listView.gameObject, listViewItemPrefab).GetComponent<StageListViewItem>();

        STAGE nStageID;
        // A missing index leaves nStageID null, and then no row is returned.
        Stage.TryGetValue(index, out nStageID);

        if (nStageID == null)
        {
            Debug.Log("null");
            return null;
        }
        
        int cost = nStageID.n_COST;
        viewItem.SetEnergyText(cost.ToString());

        int rounds = nStageID.n_STAGE_NUM;
        viewItem.SetRoundsText(rounds.ToString());

		int nStageProgress = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Progress;
		int nStageProgressExpert = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ProgressElite;
		// Type 1 is compared with Progress and type 2 with ProgressElite; the mark shows when the
		// stage's condition id equals that progress value.
		if( (nStageID.n_TYPE == 1 && nStageID.n_CONDITION_ID == nStageProgress) || (nStageID.n_TYPE == 2 && nStageID.n_CONDITION_ID == nStageProgressExpert) )
			viewItem.ShowNew();

        int nCurStageID = nStageID.n_ID;
        LoadTextData(nCurStageID, viewItem);

        return viewItem;
    }

    void LoadTextData(int nStageID, StageListViewItem listItem)
    {
		DataRow stageRow = ConstDataReader.Instance.GetRow("STAGE_NAME", nStageID);
        if (stageRow != null)
        {
			string s_Name = stageRow.Field<string>("s_NAME");
            listItem.SetNameText(s_Name);
			
			s_Name = stageRow.Field<string>("s_NOTE");
            listItem.SetAboutText(s_Name);
        }
    }

    bool CheckSomething(STAGE stage)
    {
        if (ModuleBase<WorldModule>.Instance.IsOverBattleTimes(stage))
            return false;

        return true;
    }

    public override void DidClickItemAtIndex(UIListViewItem listViewItem, int index)
    {
        // Stored even when the click is ignored, because DoBattle reads the index from this field.
        nClickIndex = index;

        if (bIsSelect == true)
            return;

        Debug.Log("nClickIndex : " + nClickIndex.ToString());

        if (!CheckSomething(Stage[nClickIndex]))
            return;

        DoBattle();
    }

    public void DoBattle()
    {
        Debug.Log("do something");
        if (Stage.ContainsKey(nClickIndex) == false)
            return;

        // The chosen stage goes into static fields of EnterSelectBattleScene before the scene
        // load; the played count is then raised through WorldModule.DoBattle.
        EnterSelectBattleScene.StageData = Stage[nClickIndex];
        EnterSelectBattleScene.CurStage = 0;
        EnterSelectBattleScene.NextStage = 0;
        UIWindowManager.ClearWindowStack();
        Application.LoadLevel(Application.loadedLevel + 1);
        ModuleBase<WorldModule>.Instance.DoBattle(Stage[nClickIndex]);
    }

    public override int NumberOfItems()
    {
        return Stage.Count;
    }

    public void SetStageList(Dictionary<int, STAGE> StageDic)
    {
        // Keeps the caller's dictionary reference, so later changes to that dictionary appear
        // after the next reload.
        Stage = StageDic;
    }

    public override void ReloadData()
    {
        base.ReloadData();
    }
}

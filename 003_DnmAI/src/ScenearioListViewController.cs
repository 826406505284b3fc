/*
 * List view source for a SCENEARIO list supplied through SetScenearioList. Each row is created on
 * demand and named from the STAGE_NAME table, using s_STAGE_ID parsed as an int. A click sends
 * ClickSceneario upward with the row's entry unless the static bIsSelect blocks it. DoBattle
 * clears the window stack and loads the next scene in build order.
 */
using UnityEngine;
using System.Collections.Generic;
using Galnevia.Common;

public class ScenearioListViewController : UIListViewController
{
	/// <summary>
	/// Static, so one true value blocks clicks in every instance.
	/// </summary>
	public static bool bIsSelect=false;
	int nClickIndex;
	
	List<SCENEARIO> ScenearioList = new List<SCENEARIO>();

	public override UIListViewItem ItemAtIndex (int index) 
	{
		ScenearioListViewItem item = NGUITools.AddChild(listView.gameObject, listViewItemPrefab).GetComponent<ScenearioListViewItem>();
		// int.Parse throws if s_STAGE_ID is not numeric.
		LoadTextData(int.Parse(ScenearioList[index].s_STAGE_ID), item);
		return item;
	}

	void LoadTextData( int nStageID , ScenearioListViewItem listItem)
	{
		DataRow textRow = ConstDataReader.Instance.GetRow( "STAGE_NAME" , nStageID  );
		
		// A missing row leaves the prefab's default label text.
		if( textRow != null )
		{
			string t=textRow.Field<string>( "s_NAME" );
			listItem.SetNameText( t );	
		}
	}
	
	bool CheckSomething(STAGE stage)
	{
		if (WorldModule.Instance.IsOverBattleTimes( stage)  )
		{
			return false;
		}
		
		if (PlayerDataModule.Instance.PlayerInfoData.ActionPoint < stage.n_COST)
		{
			return false;
		}
		
		return true;
	}
	
	public override void DidClickItemAtIndex (UIListViewItem listViewItem , int index) 
	{
		// The index is recorded even when bIsSelect rejects the click.
		nClickIndex=index;
		if(bIsSelect)
			return;
		Debug.Log ("nClickIndex : "+nClickIndex.ToString() );	
		SendMessageUpwards("ClickSceneario",ScenearioList[index]);
		
		
	}

	public void DoBattle ()
	{
		Debug.Log ("do something");
		
		UIWindowManager.ClearWindowStack ();
		// Loads the scene whose build index follows the current one.
		Application.LoadLevel (Application.loadedLevel + 1);
	}
	
	public override int NumberOfItems() 
	{
		return ScenearioList.Count;
	}

	public void SetScenearioList(List<SCENEARIO> List){
		// Keeps a reference to the given list, so later changes to it show up on the next reload.
		ScenearioList=List;
	}

	public override void ReloadData () {
		base.ReloadData ();
	}
}

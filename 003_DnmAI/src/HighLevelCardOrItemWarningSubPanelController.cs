/*
 * Sub-panel that lists the cards and items a caller passes in Data, fills in a warning description
 * and waits for Confirm or Cancel. Show stores the input, and OnShowLater then checks the
 * inspector fields and the input, adds the row renderer and drag components to the list prefab,
 * converts each entry into a GachaResultData row and binds the list. A button click records the
 * choice and closes both this view and the warning container. When hiding finishes, the matching
 * Data callback runs, and Close resets the state, strips the added components from the prefab and
 * empties the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DivinaMProtocol.Gacha;

public class HighLevelCardOrItemWarningSubPanelController : UIViewContainer
{
	/// <summary>
	/// Records which button ended the panel. It is None until a click and again after ClearVars, so
	/// OnHideLater fires no callback when the panel hides without a click.
	/// </summary>
	public enum ButtonState
	{
		None,
		Confirm,
		Cancel
	}

	/// <summary>
	/// ID passed to ConstDataUtil.GetIVariable; the returned value is turned into the intensity
	/// word used in the description.
	/// </summary>
	public const int WarningIntensityThresoldID = 179;
	public UISprite Background;
	public UISprite ListBackground;
    public DNMText DescriptionLabel;
    public UIButton ConfirmButton;
    public UIButton CancelButton;
	public UIList ResultUIList;
	public GameObject GroupTitle;
	public GameObject InnerPanel;

	public ButtonState CurrentButtonState{get;protected set;}

	/// <summary>
	/// Returns false through ErrorLog at the first unset required reference. Background,
	/// ListBackground, GroupTitle and InnerPanel are not checked.
	/// </summary>
	private bool EditorVarsCheck()
	{
		if(DescriptionLabel == null)
		{
			return ErrorLog("DescriptionLabel == null");

		}
		if(ConfirmButton == null)
		{
			return ErrorLog("ConfirmButton == null");
		}
		if(CancelButton == null)
		{
			return ErrorLog("CancelButton == null");
		}
		if(ResultUIList == null)
		{
			return ErrorLog("ResultUIList == null");
		}		
		return true;
	}
    #region user data
    private List<GachaResultListItemRenderer.GachaResultData> CurrentItemRenderDataList;
	private Data CurrentInputData{get;set;}
    #endregion

	protected override void Awake()
    {
        base.Awake();
		// Handlers are attached once here; the Add methods skip a button that is unassigned.
		AddConfirmButtonCallback(OnConfirmButtonClicked);
		AddCancelButtonCallback(OnCancelButtonClicked);
		// The panel's object is deactivated on wake and stays hidden until something activates it.
		NGUITools.SetActiveSelf(cachedGameObject, false);
    }
    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
    {
		Debug.Log("Enter override show");
    	Data inputData = data as Data;
		// Input that is not Data, or that has no result list, is dropped before base.Show, so the
		// panel is not shown at all.
		if(inputData == null || inputData.ResultListData == null)
		{
			return;
		}
		CurrentInputData = inputData;
         
        base.Show(data, callback, useTransition);
    }



	protected override void OnShowLater()
    {
        base.OnShowLater();
        // The check short-circuits, so Initial runs only after BeforeShowCheck passes and can rely
        // on the inspector fields and CurrentInputData. Either failure logs a warning and closes
        // both views through End.
        if(!BeforeShowCheck() || !Initial())
        {
        	ErrorToEnd("Initial data failed.");
        }			
    }
	private bool BeforeShowCheck()
	{
    	if(!EditorVarsCheck())
    	{
    		return ErrorLog("Editor vars check fail.");
    	}
    	if(CurrentInputData == null)
    	{
    		return ErrorLog("input data type not correct.");
    	}
    	if(CurrentInputData.ResultListData == null)
		{
			return ErrorLog("ResultListData in input data is null.");
		}
		return true;
	}
	
    protected override void OnHideLater()
    {
        base.OnHideLater();
    	if(CurrentInputData != null)
    	{
    		// The callback fires after hiding, not in the click handler. Close below then resets
    		// the button state, so a later hide fires nothing.
    		if(CurrentButtonState == ButtonState.Confirm && CurrentInputData.OnConfirmButtonClicked != null)
    		{
    			CurrentInputData.OnConfirmButtonClicked(this);
    		}
    		if(CurrentButtonState == ButtonState.Cancel && CurrentInputData.OnCancelButtonClicked != null)
    		{
    			CurrentInputData.OnCancelButtonClicked(this);
    		}
    	}
        Close();
    }

    public override string Title
    {
        get
        {
            return null;
        }
    }
    protected virtual void OnDestroy()
    {
        Close();
    }

    /// <summary>
    /// State is reset first, then the components Initial added to the prefab are removed, then the
    /// list and label are cleared. Runs on hide and on destroy.
    /// </summary>
    private void Close()
    {
        ClearVars();
        RemoveItemRenderScriptOnItemPrefab();
        ClearUI();
    }
    private void ClearVars()
    {
    	if(CurrentItemRenderDataList != null)
    	{
	        CurrentItemRenderDataList.Clear();
	        CurrentItemRenderDataList = null;
		}
		CurrentInputData = null;
		CurrentButtonState = ButtonState.None;
    }

    private void RemoveItemRenderScriptOnItemPrefab()
    {
        if (ResultUIList == null)
        {
            return;
        }
        if (ResultUIList.itemRendererPrefab == null)
        {
            return;
        }
        // The true flag lets Unity destroy components even on an asset, which the renderer prefab
        // may be. Initial adds both components again on the next show.
        UnityEngine.Object.DestroyImmediate(ResultUIList.itemRendererPrefab.GetComponent<HighLevelCardOrItemResultListItemRenderer>() , true);
        UnityEngine.Object.DestroyImmediate(ResultUIList.itemRendererPrefab.GetComponent<UIDragScrollView>() , true);
    }
    
    private void ClearUI()
    {
        ResultUIList.DataProvider = null;
        DescriptionLabel.Text = string.Empty;
    } 

    private bool ParseData()
    {
		CurrentItemRenderDataList = new List<GachaResultListItemRenderer.GachaResultData>();
		// Entries that are neither BaseCard nor BaseItem are skipped, so there can be fewer rows
		// than ResultListData.Count. Cards also carry their texture ID; items carry only type and
		// ID. Always returns true.
		foreach(object item in CurrentInputData.ResultListData)
		{
			if(item is BaseCard)
			{
				CurrentItemRenderDataList.Add(new GachaResultListItemRenderer.GachaResultData()
				{
					ItemType = REWARD_ICON_TYPE.Card ,
					ItemID = (item as BaseCard).CardID ,
					ItemTextureID = (item as BaseCard).TextureID
				});
			}else if(item is BaseItem)
			{
				CurrentItemRenderDataList.Add(new GachaResultListItemRenderer.GachaResultData()
				{
					ItemType = REWARD_ICON_TYPE.Item ,
					ItemID = (item as BaseItem).ItemID
				});
			}
		}
        return true;        
    }

    private bool Initial()
    {
        if (ResultUIList.itemRendererPrefab.GetComponent<HighLevelCardOrItemResultListItemRenderer>() == null)
        {
            ResultUIList.itemRendererPrefab.AddComponent<HighLevelCardOrItemResultListItemRenderer>();

        }
        if (ResultUIList.itemRendererPrefab.GetComponent<UIDragScrollView>() == null)
        {
            ResultUIList.itemRendererPrefab.AddComponent<UIDragScrollView>();
        }
		ParseData();
        // With no replacement text, the description is just the intensity word. Otherwise each $V1
        // in ReplaceDescription is replaced by that word, so "Contains $V1 or above" gets the word
        // inserted in place of $V1.
        if (string.IsNullOrEmpty(CurrentInputData.ReplaceDescription))
        {
            DescriptionLabel.UpdateText( ConstDataUtil.GetIntensityWord(ConstDataUtil.GetIVariable(WarningIntensityThresoldID)));

        }else{
            DescriptionLabel.Text = CurrentInputData.ReplaceDescription;
            DescriptionLabel.Text = DescriptionLabel.Text.Replace("$V1", ConstDataUtil.GetIntensityWord(ConstDataUtil.GetIVariable(WarningIntensityThresoldID)));

        }
		return ShowResultList();
    }
    private bool ShowResultList()
	{
		// Hands the parsed rows to the list; ClearUI sets this back to null on close.
		ResultUIList.DataProvider = CurrentItemRenderDataList;
		return true;
	}


	private bool ErrorLog(string errorLog)
	{
		Debug.LogWarning(errorLog);
		return false;
	}
	/// <summary>
	/// Logs and closes the views, then returns false so it can end a failing path.
	/// </summary>
	private bool ErrorToEnd(string errorLog)
	{	
		ErrorLog(errorLog);
		End();	
		return false;
	}
	private void End()
	{
		Debug.Log("enter End");
		// Closes this panel and the container registered under UIName.HighLevelCardOrItemWarning,
		// so the outer warning does not stay open after the choice.
		Singleton<UIManager>.Instance.Close(this.GetComponent<UIView>() , false);
		Singleton<UIManager>.Instance.Close(UIName.HighLevelCardOrItemWarning , false);
	}
	private void ReallocateUI(int itemCount)
	{
		switch(itemCount)
		{
		case 1:
			Background.width = 700;
			Background.height = 500;
			Background.transform.localPosition = new Vector3(0 , 80f , 0);
			InnerPanel.transform.localPosition = new Vector3(0 , 100 , 0);
			ListBackground.width = 150;
			ListBackground.height = 150;
			ResultUIList.GetComponent<UIPanel>().SetRect(0,0,150,150);


			DescriptionLabel.transform.localPosition = new Vector3(0f , -20f , 0);
			ConfirmButton.transform.localPosition = new Vector3(-140f , -100 , 0);
			CancelButton.transform.localPosition = new Vector3(140f , -100 , 0);
			break;
		}
	}

    /// <summary>
    /// Adds to the button's onClick delegate. Adding the same callback twice makes it run twice,
    /// and each Remove call takes off one subscription.
    /// </summary>
    public void AddConfirmButtonCallback(UIEventListener.VoidDelegate callback)
    {
        if (ConfirmButton != null)
        {
            UIEventListener.Get(ConfirmButton.gameObject).onClick += callback;
        }
    }

    public void AddCancelButtonCallback(UIEventListener.VoidDelegate callback)
    {
        if (CancelButton != null)
        {
            UIEventListener.Get(CancelButton.gameObject).onClick += callback;
        }
    }

    public void RemoveConfirmButtonCallback(UIEventListener.VoidDelegate callback)
    {
        if (ConfirmButton != null)
        {
            UIEventListener.Get(ConfirmButton.gameObject).onClick -= callback;
        }
    }

    public void RemoveCancelButtonCallback(UIEventListener.VoidDelegate callback)
    {
        if (CancelButton != null)
        {
            UIEventListener.Get(CancelButton.gameObject).onClick -= callback;
        }
    }

    private void OnConfirmButtonClicked(GameObject obj)
    {
    	CurrentButtonState = ButtonState.Confirm;
    	End();
    }

    private void OnCancelButtonClicked(GameObject obj)
    {
		CurrentButtonState = ButtonState.Cancel;
		End();
    }

    /// <summary>
    /// Input that callers pass to Show. ResultListData may mix BaseCard and BaseItem objects, and
    /// each callback receives this panel after it has hidden following the matching click.
    /// </summary>
    public class Data
    {
    	public string ReplaceDescription{get;set;}
    	public IList<object> ResultListData{get;set;}//card and/or item
    	public Action<UIView> OnConfirmButtonClicked{get;set;}
    	public Action<UIView> OnCancelButtonClicked{get;set;}
    } 
}

/*
 * Drives the stage-selection window for one area. ChangeAreaID fills in the area name, note, map
 * name and texture, and the player's level, experience and energy bars. It then hands the Normal
 * or Elite stage dictionary to the StageListViewController on the same GameObject. The Normal and
 * Expert buttons switch the shown list and swap button colors, and the chosen StageType is kept
 * across area changes. Progress changes reported by PlayerDataModule only raise a flag, so the
 * refresh waits for the next ChangeAreaID call.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Galnevia.Common;
using DivinaMProtocol.Battle;

public class StageListController : UIWindow<StageListController>
{
    public GameObject BackButton;
    public GameObject NormalButton;
    public GameObject ExpertButton;
    public GameObject GroupObject;

    public UISlider ExpSlider;
    public UISlider EnergySlider;
    public UILabel Level;
    public UILabel AreaName;
    public UILabel AreaAbout;
    public UILabel MapName;
    public UITexture AreaTexture;

    /// <summary>
    /// Found with GetComponent in Start, so the list view must sit on the same GameObject;
    /// ShowBattleList does nothing while this is null.
    /// </summary>
    private StageListViewController ListViewController;

    /// <summary>
    /// Starts at 0, so a first ChangeAreaID(0) returns early unless a progress change has been
    /// flagged.
    /// </summary>
    private int m_nAreaID;
    /// <summary>
    /// Keyed by list row index, because StageListViewController looks up each row with
    /// TryGetValue(index); both dictionaries are cleared in UpdateConstantData.
    /// </summary>
    private Dictionary<int, STAGE> NormalStage = new Dictionary<int, STAGE>();
    private Dictionary<int, STAGE> ExpertStage = new Dictionary<int, STAGE>();

	private StageType state = StageType.Normal;

    /// <summary>
    /// Last seen normal and elite progress, compared against PlayerDataModule in PlayerDataChange
    /// to detect a change.
    /// </summary>
    private int nProgress;
    private int nProgressExpert;

    private UISprite NormalBackGround;
    private UILabel NormalLabel;
    private UISprite ExpertBackGround;
    private UILabel ExpertLabel;

    /// <summary>
    /// Original colors of the Normal button's sprite and label, captured once in InitialColor and
    /// applied to whichever button is selected; ChangeColor marks the unselected one.
    /// </summary>
    Color LabelPreColor = Color.white;
    Color BGPreColor = Color.white;
    public Color ChangeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Set by PlayerDataChange and cleared in ChangeAreaID, it forces a rebuild even when the area
    /// id has not changed.
    /// </summary>
    private bool IsProgressChange = false;

    public override void Show(object obj = null)
    {
        NGUITools.SetActive(GroupObject, true);
        // Clears the list view's static click lock so a stage can be picked again each time the
        // window opens.
        StageListViewController.bIsSelect = false;
    }

    public override void Hide()
    {
        NGUITools.SetActive(GroupObject, false);
    }

	void Start () 
    {
        nProgress = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Progress;
        nProgressExpert = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ProgressElite;
        // Removed again in OnDestroy so the module stops calling into this window once it is
        // destroyed.
        ModuleBase<PlayerDataModule>.Instance.OnPlayerDataChanged += PlayerDataChange;

        if( ListViewController == null )
            ListViewController = GetComponent<StageListViewController>();

        UIEventListener.Get(BackButton).onClick += OnBackClick;
        UIEventListener.Get(NormalButton).onClick += OnNormalClick;
        UIEventListener.Get(ExpertButton).onClick += OnExpertClick;
	}

    protected override void OnDestroy()
    {
		ModuleBase<PlayerDataModule>.Instance.OnPlayerDataChanged -= PlayerDataChange;
        base.OnDestroy();
    }

	/// <summary>
	/// Only stores the new values and sets IsProgressChange when either one differs; nothing on
	/// screen changes until ChangeAreaID runs again.
	/// </summary>
	private void PlayerDataChange()
	{
		int nPlayerProgress = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Progress;
		int nPlayerProgressExpert = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ProgressElite;
		if( nPlayerProgress != nProgress || nPlayerProgressExpert != nProgressExpert )
		{
			nProgress = nPlayerProgress;
			nProgressExpert = nPlayerProgressExpert;
			IsProgressChange = true;
		}
		
	}
	
    void LoadConstantData()
	{
	}

    void LoadTextData()
    {
		// When a row is missing, that label is skipped and keeps its previous text.
		DataRow areaRow = ConstDataReader.Instance.GetRow("AREA_NAME", m_nAreaID);
        if (areaRow != null)
        {
			string s_Name = areaRow.Field<string>("s_NAME");
			UpdateAreaName(s_Name);

			s_Name = areaRow.Field<string>("s_NOTE");
			UpdateAreaAbout(s_Name);
		}

		// The map name row is keyed by the world id from WorldModule.LastWorld, not by the area
		// id.
		DataRow mapRow = ConstDataReader.Instance.GetRow("MAP_NAME", ModuleBase<WorldModule>.Instance.LastWorld.LocationID);
		if( mapRow != null )
		{
			string s_Name = mapRow.Field<string>("s_NAME");
			MapName.text = s_Name;
		}
    }

	void Update ()
	{
	}

    void ShowBattleList()
    {
        if (ListViewController == null)
            return;

        // Cleared before the new dictionary is set; a state other than Normal or Elite sets no
        // dictionary and only reloads.
        ListViewController.ClearData();

        if( state == StageType.Normal )
            ListViewController.SetStageList(NormalStage);
        else if(state == StageType.Elite)
            ListViewController.SetStageList(ExpertStage);

        ListViewController.ReloadData();
    }

    /// <summary>
    /// Rebuilds the window for an area: it resets colors, stage data and texts, then re-runs the
    /// current tab's click handler so the list and button colors match the kept state.
    /// </summary>
    public void ChangeAreaID(int nAreaID)
    {
        // The same area with no new progress means nothing on screen is out of date.
        if (nAreaID == m_nAreaID && !IsProgressChange)
        {
            return;
        }
        m_nAreaID = nAreaID;

        // Must run before the click handlers below, which write to the sprites and labels cached
        // here.
        InitialColor();
        UpdateConstantData();

        // Reset after the data reload, so any progress change reported later still triggers a
        // rebuild.
        IsProgressChange = false;

        UpdateTextData();
        UpdatePlayerInfo();
        UpdateAreaTexture();

        if (state == StageType.Normal)
            OnNormalClick(null);
        else if (state == StageType.Elite)
            OnExpertClick(null);
    }

    void UpdateConstantData()
    {
        NormalStage.Clear();
        ExpertStage.Clear();
        LoadConstantData();
    }

    void UpdateTextData()
    {
        LoadTextData();
    }

    void UpdateStageShow()
    {
    }

    void UpdatePlayerInfo()
    {
		// The level is the first row, searched from index 1, whose n_STAR0_TOTALEXP is above the
		// player's exp. Example: row 5 has total 300 and n_EXP 100, and the player has 250 exp.
		// Row 5 is the first above, so the level shows 5 and the bar is (100 - (300 - 250)) / 100
		// = 0.5. Energy is ActionPoint divided by the previous row's n_MAX_ACT. If the player's
		// exp reaches every threshold, no row matches and all three widgets keep their old values.
		DataTable levelTable = ConstDataReader.Instance.GetTable("LEVEL_DATA");
        int nPlayerExp = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp;
        int i = 0;
        for (i = 1; i < levelTable.Rows.Count; ++i)
        {
            int n_STAR0_TOTALEXP = levelTable.Rows[i].Field<int>("n_STAR0_TOTALEXP");
            if (nPlayerExp < n_STAR0_TOTALEXP)
            {
                Level.text = i.ToString();
                int n_EXP = levelTable.Rows[i].Field<int>("n_EXP");
                float cnt = (float)(n_EXP - (n_STAR0_TOTALEXP - nPlayerExp)) / (float)n_EXP;
                ExpSlider.value = cnt;

                int n_MAX_ACT = levelTable.Rows[i - 1].Field<int>("n_MAX_ACT");
                cnt = (float)ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint / (float)n_MAX_ACT;
                EnergySlider.value = cnt;
                break;
            }
        }
    }

    void UpdateAreaName(string s)
    {
        AreaName.text = s;
    }

    void UpdateAreaAbout(string s)
    {
        AreaAbout.text = s;
    }

    void UpdateAreaTexture()
    {
        Debug.Log("update texture");
        if (AreaTexture != null)
        {
			DataRow areaRow = ConstDataReader.Instance.GetRow("AREA", m_nAreaID);
            if (areaRow != null)
            {
				string s_Name = areaRow.Field<string>("s_MODEL_ID");
                
                // The path is relative to a Resources folder; Resources.Load returns null when no
                // Texture2D exists there, which clears the texture.
                string sPath = "Texture/" + s_Name;
                AreaTexture.mainTexture = (Texture2D)Resources.Load(sPath, typeof(Texture2D));
            }
        }
    }

    public int GetAreaID()
    {
        return m_nAreaID;
    }

    void InitialColor()
    {
        // Each reference is looked up only once, and the original colors come only from the Normal
        // button, so both buttons share one selected look.
        if( NormalBackGround == null )
        {
            NormalBackGround = NormalButton.GetComponentInChildren<UISprite>();
            if (NormalBackGround != null)
                BGPreColor = NormalBackGround.color;
        }

        if( NormalLabel == null )
        {
            NormalLabel = NormalButton.GetComponentInChildren<UILabel>();
            if (NormalLabel != null)
                LabelPreColor = NormalLabel.color;
        }

        if (ExpertBackGround == null)
            ExpertBackGround = ExpertButton.GetComponentInChildren<UISprite>();

        if (ExpertLabel == null)
            ExpertLabel = ExpertButton.GetComponentInChildren<UILabel>();

        // Only logs; both click handlers need all four references to be non-null.
        if (NormalBackGround == null || NormalLabel == null || ExpertBackGround == null || ExpertLabel == null)
        {
            Debug.Log("null");
        }
    }

    private void OnBackClick(GameObject button)
    {
        // Leaves the window through the base window's Return.
        Return(null);
    }

    private void OnNormalClick(GameObject button)
    {
        Debug.Log("click normal button");

        // The state is set before ShowBattleList, which picks the dictionary by it.
        state = StageType.Normal;
        ShowBattleList();

        NormalBackGround.color = BGPreColor;
        NormalLabel.color = LabelPreColor;
        ExpertBackGround.color = ChangeColor;
        ExpertLabel.color = ChangeColor;
    }

    private void OnExpertClick(GameObject button)
    {
        Debug.Log("click expert button");
        state = StageType.Elite;
        ShowBattleList();

        NormalBackGround.color = ChangeColor;
        NormalLabel.color = ChangeColor;
        ExpertBackGround.color = BGPreColor;
        ExpertLabel.color = LabelPreColor;
    }
}

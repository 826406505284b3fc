/*
 * Runs the screen shown after a battle ends. OnShow takes a BattleResultUIData, stores the assist
 * and survival figures, and calls ShowBattleResult. That method plays a win or lose effect and
 * then runs the result routine for the current battle type: normal or activity, assist, survival,
 * or PVP. The routines chain NGUI tweeners through onFinished callbacks (experience bar, level-up
 * notices, counted labels, reward icons, gold and bonus sprites), and the shared flags
 * tweenerActive and canReturnToMain decide what a tap does. ClickScreen steps through the pages in
 * a fixed order for each battle type and finally ends the game or opens a teammate popup. A double
 * tap goes to SkipTween, which jumps the running animation to its end values and starts a
 * half-second tap cooldown that Update counts down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Galnevia.Common;
using DnmAI;
using DivinaMProtocol.Common;
using System.Linq;

public class BattleResultUIController : UIView
{
	/// <summary>
	/// One reward icon to show on the spoils page. isFragments marks entries built from dropped
	/// fragments, one entry per fragment unit. isFragments and isNew are passed to the spoils item
	/// as bPuzzle and bNewRole.
	/// </summary>
	class BattleRewardData
	{
		public DNMIcon.IconType iconType;
		public int rewardItemID;
		public bool isFragments;
		public bool isNew;
	}
	

	#region Public Fields
    public TweenEffect PVPRankEffect;
    public GameObject PVPRankGroup;
	public GameObject battleResultGroup;
	public GameObject battleSpoilsGroup;
	public GameObject background;

	public UILabel playerNameLabel;
	public UILabel bonusExpLabel;
	public UILabel expLabel;
	public UISprite levelUpSprite;
	public TweenSlider expProgressTweener;
	public TweenNumberLabel goldLabelTweener;
	public UILabel obtainedGoldLabel;
	

	public UILabel beforeAPLabel;
	public UILabel beforeCostLabel;
	public UILabel beforeLvLabel;
	public UILabel afterAPLabel;
	public UILabel afterCostLabel;
	public UILabel afterLvLabel;

	// Actor exp
	protected bool m_bShowActorExp = false;
	/// <summary>
	/// Unique IDs of party cards whose ActorExpInfo.SetData reported a level-up. ClickScreen shows
	/// them one per tap, taking and removing the ID at the front each time.
	/// </summary>
	protected List<long> m_vActorLvUp;
	protected UIGrid m_GridActor;
	public GameObject m_GroupActorInfo;
	public GameObject m_PrefabActorIcon;

	// Actor level up
	public GameObject m_GroupActorLevelUp;
	public GameObject m_ModelRoot;
	public TweenX m_TwXBefore;
	public TweenAlpha m_TwABefore;
	public TweenX m_TwXAfter;
	public TweenAlpha m_TwAAfter;

	public UILabel m_LabBeforeLV;
	public UILabel m_LabBeforeAtk;
	public UILabel m_LabBeforeDef;
	public UILabel m_LabBeforeHP;
	
	public UILabel m_LabAfterNowLV;
	public UILabel m_LabAfterMaxLV;
	public UILabel m_LabAfterAtk;
	public UILabel m_LabAfterDef;
	public UILabel m_LabAfterHP;
	
	/// <summary>
	/// Unscaled seconds counted while bClickCD is set. Update clears the cooldown once this reaches
	/// 0.5.
	/// </summary>
	public float m_fSkipTweenCDSec = 0.0f;
	
	public GameObject spoilsItemPrefab;
	public GameObject spoilsCharacterPrefab;
	public GameObject spoilsFragmentPrefab;
	public UITweener itemGroupTweener;
	public UITweener characterGroupTweener;
	public UITweener fragmentGroupTweener;
	public UIGrid itemListGrid;
	public UIGrid characterListGrid;
	public UIGrid fragmentListGrid;
	public UITweener getSpriteTweener;
	public UIGrid rewardListGrid;
	public GameObject rewardPanel;
	public GameObject boxcolliderObject;
	public UITweener getRewardTweener;
	public GameObject loseGroup;
	public GameObject resurrectButton;
	public GameObject giveUpButton;
	public UILabel resurrectDiamondNumberLabel;
	public UILabel consumptionLabel;
	public GameObject resurrectObj;
	
	//normal battle
	public GameObject expGroup;
	public GameObject levelUpStatsGroup;

	// assist battle
	public GameObject assistBattleResultGroup;

	// survival battle
	public GameObject survivalBattleResultGroup;

	// pvp battle
	public GameObject pvpBattleResultGroup;
	public GameObject pvpBonusBuffGroup;
	public GameObject pvpLevelChangeGroup;

	public GameObject levelUpNotifyGroup;
	public UILabel levelUpNotifyLabel;
	public UISprite levelUpNotifysprite;

	public UIAtlas LobbyAtlas = null;

	// show hurt point
	public GameObject hurtLabelGroup;
	public UILabel hurtLabel;
	public TweenNumberLabel hurtLabelTweener;

	// show kill point
	public GameObject killLabelGroup;
	public UILabel killLabel;
	public TweenNumberLabel killLabelTweener;

	// show find point
	public GameObject findLabelGroup;
	public UILabel findLabel;
	public TweenNumberLabel findLabelTweener;

	// show total assist point
	public GameObject assistTotalGroup;
	public UILabel assistTotalLabel;
	public TweenNumberLabel assistTotalLabelTweener;

	// survival battle tags
	public UILabel m_LabelSurvivalRound;
	public UILabel m_LabelSurvivalTotal;
	public UILabel survivalNumberLabel;
	public TweenNumberLabel survivalPointsTweener;

	// pvp battle tags
	public UILabel pvpBonusBuffName;
	public UILabel pvpLevelName;
	public UISprite pvpLevelupGrade;
	public UISprite pvpLevelupGradeBackground;
	public UISprite pvpGrade;
	public UISprite pvpGradeBackground;

	// extra sprite group
	// time achievement and special kill achievement group
	public GameObject extraSpriteGroup;
	public GameObject timeSuddenAchievementObj;
	public GameObject specialKillAchievementObj;
	#endregion


	#region Private Fields
	/// <summary>
	/// Set from the result data in OnShow. assistTotalPoints is their sum and is the value the
	/// total label counts up to.
	/// </summary>
	private int assistHurtPoints;
	private int assistKillPoints;
	private int assistFindPoints;
	private int assistTotalPoints;
	
	private int survivalNumber;
	private int survivalPoints;
	/// <summary>
	/// The gold value the label currently ends on. Each chained bonus step counts up from it and
	/// leaves it at its new end value.
	/// </summary>
	private int currentMoney;
	
	// data
	private GameObject winFxObject;
	private GameObject loseFxObject;
	private bool win = false;
	/// <summary>
	/// Captured in ShowBattleResult. ClickScreen and SkipTween use it to choose their branch.
	/// </summary>
	private BattleType curResultType;
	/// <summary>
	/// ClickScreen leaves the screen only after this is true, which happens once the last reward
	/// page or the PVP results have finished showing.
	/// </summary>
	private bool canReturnToMain = false;
	/// <summary>
	/// While true, single taps are ignored and a double tap skips the running animation. Each chain
	/// of tweeners sets it back to false in its last callback.
	/// </summary>
	private bool tweenerActive = false;
	
	// pvp battle
	private bool pvpLevelUp = false;
	private int pvpPointsTemp;
	private int pvpOldScore;
	private int pvpNewScore;
	
	/// <summary>
	/// RANK_UP row IDs whose player rank was passed in this battle. ShowLevelUpNotify consumes them
	/// from the front, one per tap.
	/// </summary>
	private List<int> listLevelUpNotify;

	/// <summary>
	/// Spoils items on the current reward page. SkipTween uses this list to jump their effects to
	/// the end.
	/// </summary>
	private List<BattleSpoilsItem> activeRewardTweenerList = null;
	
	/// <summary>
	/// Example: with 23 rewards the pages show 10, then 10, then 3.
	/// </summary>
	private int MaxRewardCountPerPage = 10;
	private List<BattleRewardData> rewardDataList = null;
	private bool rewardMoreThanOnePage = false;

	/// <summary>
	/// Tap cooldown started by SkipTween. Update clears it after 0.5 s, and ClickScreen ignores
	/// taps while it is set.
	/// </summary>
	private bool bClickCD = false;
	/// <summary>
	/// Free slot positions for the bonus achievement sprites. GetExtraSpritePos takes them from the
	/// front.
	/// </summary>
	private List<Vector3> extraSpritePosList = null;

	/// <summary>
	/// The level the experience bar is currently animating. It starts at the level of the
	/// pre-battle experience and goes up by one for each filled bar.
	/// </summary>
	private int playerTempLv;
	/// <summary>
	/// Text template with a "$V1" slot. It holds the gained experience in normal battles, and the
	/// PVP score change in PVP battles.
	/// </summary>
	private string expUIString;
	#endregion

    #region Framework
    protected override void Start()
	{
		base.Start();
		
		// A single tap on the full-screen collider advances the pages, and a double tap skips the
		// running animation.
		UIEventListener.Get(boxcolliderObject).onClick += ClickScreen;
		UIEventListener.Get(boxcolliderObject).onDoubleClick += SkipTween;
		UIEventListener.Get(resurrectButton).onClick += Resurrect;
		UIEventListener.Get(giveUpButton).onClick += GiveUpBattle;

		m_fSkipTweenCDSec = 0.0f;
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void OnShowLater()
	{
	
	}
	
	protected override void OnReset()
	{
		
	}
	
	/// <summary>
	/// Uses unscaled time so the cooldown still runs after a lost normal battle sets Time.timeScale
	/// to 0. Example: the first frame at or past 0.5 accumulated seconds resets the counter and
	/// clears bClickCD.
	/// </summary>
	void Update()
	{
		if( bClickCD == true )
		{
			if( m_fSkipTweenCDSec < 0.5f )
			{
				m_fSkipTweenCDSec += Time.unscaledDeltaTime;
			}
			else
			{
				m_fSkipTweenCDSec = 0.0f;
				bClickCD = false;
			}
		}
	}
	
	/// <summary>
	/// Hides every result group, stops touch icons, and destroys the win and lose effect instances
	/// so the next show creates new ones.
	/// </summary>
	protected override void OnHide()
	{
		base.OnHide();
		
		NGUITools.SetActive(background, false);
		NGUITools.SetActive(battleResultGroup, false);
		NGUITools.SetActive(battleSpoilsGroup, false);
		Singleton<TouchIconManager>.Instance.enabled = false;
		
		loseGroup.SetActive(false);
		
		if( winFxObject != null )
		{
			NGUITools.Destroy(winFxObject);
		}
		if( loseFxObject != null )
		{
			NGUITools.Destroy(loseFxObject);
		}
	}

	/// <summary>
	/// Any info that is not a BattleResultUIData is ignored and leaves the screen as it was.
	/// </summary>
	protected override void OnShow(object info)
	{
		if( info == null ){ return; }
		
		BattleResultUIData resultData = info as BattleResultUIData;
		if( resultData == null ){ return; }
		
		this.assistKillPoints = resultData.killPoints;
		this.assistHurtPoints = resultData.hurtPoints;
		this.assistFindPoints = resultData.findPoints;
		// Example: kill 30, hurt 120 and find 50 give a total of 200.
		this.assistTotalPoints = this.assistKillPoints + this.assistHurtPoints + this.assistFindPoints;
		
		this.survivalNumber = ModuleBase<SaveDataMgr>.Instance.SurvivalStageNumber;
		this.survivalPoints = ModuleBase<SaveDataMgr>.Instance.SurvivalPoints;
		
		//survival battle tags
		if(m_LabelSurvivalRound != null)
		{
			m_LabelSurvivalRound.text = ConstDataUtil.GetUIText(1086);
		}
		
		if(m_LabelSurvivalTotal != null)
		{
			m_LabelSurvivalTotal.text = ConstDataUtil.GetUIText(1087);
		}

		ShowBattleResult(resultData.bWin);
	}
	#endregion




	/// <summary>
	/// Resets the page flags, shows the result group, and hides the spoils group. The matching
	/// routine runs as the callback of the win or lose effect, so nothing is filled in until that
	/// effect ends or fails to load.
	/// </summary>
	public void ShowBattleResult(bool bWin)
	{
        this.win = bWin;
        this.canReturnToMain = false;
        this.m_bShowActorExp = false;
        this.tweenerActive = true;

        NGUITools.SetActive(background, true);
        NGUITools.SetActive(battleResultGroup, true);
        NGUITools.SetActive(battleSpoilsGroup, false);
        Singleton<TouchIconManager>.Instance.enabled = true;

        this.curResultType = ModuleBase<BattleModule>.Instance.GetBattleType();
        switch (curResultType)
        {
            case BattleType.Normal:
            case BattleType.Activity:
                {
                    if (bWin)
                        ShowWinFx(ShowNormalBattleResult);
                    else
                        ShowLoseFx(ShowNormalBattleResult);
                }
                break;
            case BattleType.ASSIST:
                {
                    if (bWin)
                        ShowWinFx(ShowAssistBattleResult);
                    else
                        ShowLoseFx(ShowAssistBattleResult);
                }
                break;
            case BattleType.Living:
                {
                    if (bWin)
                        ShowWinFx(ShowSurvivalBattleResult);
                    else
                        ShowLoseFx(ShowSurvivalBattleResult);
                }
                break;
            case BattleType.PVP:
                {
                    if (bWin)
                        ShowWinFx(ShowPVPBattleResult);
                    else
                        ShowLoseFx(ShowPVPBattleResult);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// On a loss, tweenerActive stays true from ShowBattleResult, so screen taps are ignored and
    /// the player continues through the resurrect or give-up buttons. On a win, expUIString must be
    /// set before ShowExp because SetupObtainedExp fills its "$V1" slot. SetRewardData builds the
    /// list now so it is ready when the spoils page opens.
    /// </summary>
    private void ShowNormalBattleResult(IOperation op)
    {
        if (win == false)
        {
            SetResurrectDiamond();

            loseGroup.SetActive(true);

            if (Singleton<DnmAIModule>.Instance.m_nFightResult != 0)
            {
                // 失败, 则暂停游戏, 瞬间移动怪物导致的失败则不需要暂停游戏
                Time.timeScale = 0;
            }
        }
        else
        {
            expUIString = ConstDataUtil.GetUIText(10);

            playerNameLabel.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name;
            ShowExp();
            SetRewardData();
        }
    }

	/// <summary>
	/// SetupObtainedExp must run first because it sets playerTempLv, which SetupLevelupInfo reads
	/// as the pre-battle level. The bar animation only advances playerTempLv later, from tweener
	/// callbacks.
	/// </summary>
	private void ShowExp()
	{
		if( expGroup == null ){ return; }

		playerNameLabel.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name;	

		expGroup.SetActive( true );

		this.tweenerActive = true;

        Galnevia.Common.DataTable levelTable = ConstDataReader.Instance.GetTable("LEVEL_DATA");

		SetupObtainedExp(levelTable);
		SetupLevelupInfo(levelTable);
	}
	
	
	/// <summary>
	/// Derives the starting level from the experience saved before the battle. Example: OldEXP 900
	/// and current Exp 1150 turn the "$V1" slot into 250. At MAX_LEVEL the gain label is hidden.
	/// </summary>
	private void SetupObtainedExp(Galnevia.Common.DataTable levelTable)
	{
		int expBefore = ModuleBase<SaveDataMgr>.Instance.OldEXP;
		playerTempLv = ConstDataUtil.GetPlayerLevel(expBefore);
		int expNow = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp;
		int deltaExp = expNow - expBefore;
		
		if(playerTempLv >= ConstDataUtil.MAX_LEVEL)
		{
			NGUITools.SetActive(expLabel.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(expLabel.gameObject, true);
			expLabel.text = expUIString.Replace("$V1", deltaExp.ToString());
		}
		
		SetupExpProgressTweener(levelTable, expBefore);
	}
	
	
	/// <summary>
	/// Called when a level's bar fills. It takes n_TOTALEXP from row position playerTempLv of
	/// LEVEL_DATA as the new starting experience, shows the level-up sprite, advances playerTempLv
	/// (held at MAX_LEVEL), and restarts the bar for the next level.
	/// </summary>
	private void SetupExpProgress()
	{
		Galnevia.Common.DataTable levelTable = ConstDataReader.Instance.GetTable("LEVEL_DATA");
		
		int expBefore = levelTable.Rows[playerTempLv].Field<int>("n_TOTALEXP");
		if( levelUpSprite.gameObject.activeSelf == false )
		{
			levelUpSprite.gameObject.SetActive(true);
		}
		if(playerTempLv >= ConstDataUtil.MAX_LEVEL)
		{
			playerTempLv = ConstDataUtil.MAX_LEVEL;
		}
		else
		{
			playerTempLv ++;
		}
		SetupExpProgressTweener(levelTable, expBefore);
	}
	
	/// <summary>
	/// Row playerTempLv+1 gives n_TOTALEXP, the total needed to reach the next level, and n_EXP,
	/// the size of the current level's span. Example: TOTALEXP 1000, EXP 300 and expBefore 900 give
	/// temp 200, so the bar starts at 0.667. With expNow 950 it ends at 250/300 = 0.833 and calls
	/// ShowLevelUp. With expNow 1150 it fills to 1 and SetupExpProgress repeats the process for the
	/// next level.
	/// </summary>
	private void SetupExpProgressTweener(Galnevia.Common.DataTable levelTable, int expBefore)
	{
		int expNow = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp;
		int expTotalBefore = levelTable.GetRow<LEVEL_DATA>(playerTempLv+1).n_TOTALEXP;
		int expMaxBefore = levelTable.GetRow<LEVEL_DATA>(playerTempLv+1).n_EXP;
		int temp = expMaxBefore - (expTotalBefore - expBefore);
		// Clamped so the start never drops below an empty bar when expBefore lies below this
		// level's span.
		if(temp < 0)
		{
			temp = 0;
		}
		
        // A non-positive span would divide by zero, so the bar starts empty instead.
        if (expMaxBefore <=0)
        {
            expProgressTweener.from = 0;
        }
        else
        {
		    expProgressTweener.from = (float)(temp)/(float)expMaxBefore;
        }
		
		
		// At the top level the bar is shown full and goes straight to ShowLevelUp. The trailing
		// true registers each callback as one-shot, so it is dropped after firing and a restarted
		// tweener does not call it again.
		if(playerTempLv >= ConstDataUtil.MAX_LEVEL)
		{
			expProgressTweener.from = 1;
			expProgressTweener.to = 1;
			
			EventDelegate.Add(expProgressTweener.onFinished, ShowLevelUp, true);
		}
		else
		{
			if(expNow >= expTotalBefore)
			{
				expProgressTweener.to = 1;
				EventDelegate.Add(expProgressTweener.onFinished, SetupExpProgress, true);
			}
			else
			{
				int temp2 = expMaxBefore - (expTotalBefore - expNow);
				expProgressTweener.to = (float)(temp2)/(float)expMaxBefore;
				EventDelegate.Add(expProgressTweener.onFinished, ShowLevelUp, true);
			}
		}
		
		expProgressTweener.ResetToBeginning();
		expProgressTweener.PlayForward();
	}

	/// <summary>
	/// Ends the bar animation, then compares the levels of the old and new experience. If the level
	/// rose, it queues the rank notices that were passed and shows the first one. Without notices
	/// it shows the stats group directly.
	/// </summary>
	private void ShowLevelUp()
	{
		this.tweenerActive = false;

		int oldLevel = ConstDataUtil.GetPlayerLevel(ModuleBase<SaveDataMgr>.Instance.OldEXP);
		int nowLevel = ConstDataUtil.GetPlayerLevel(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp);
		if (nowLevel <= oldLevel)
		{
			return;
		}
		
		ComputeLevelUpNotify(oldLevel, nowLevel);
		if( ShowLevelUpNotify() == true )
		return;
		
		if( levelUpStatsGroup == null )
		{ return; }
		
		levelUpStatsGroup.SetActive(true);
	}
	

	/// <summary>
	/// Collects RANK_UP rows whose n_PLAYER_RANK lies in (OldLevel, NowLevel]. Example: going from
	/// 9 to 11 picks ranks 10 and 11 but not 9. The queue keeps table order.
	/// </summary>
	private void ComputeLevelUpNotify( int OldLevel, int NowLevel )
	{
		if( listLevelUpNotify == null )
		{
			listLevelUpNotify = new List<int>();
		}
		listLevelUpNotify.Clear();
		
		Galnevia.Common.DataTable table = ConstDataReader.Instance.GetTable("RANK_UP");
		foreach(RANK_UP row in table)
		{
			if( OldLevel < row.n_PLAYER_RANK && NowLevel >= row.n_PLAYER_RANK )
			{
				listLevelUpNotify.Add( row.n_ID );
			}
		}
	}

	/// <summary>
	/// Shows and removes the front notice and returns true. With an empty queue it hides the notice
	/// group if it was showing, releases the lobby atlas it borrowed, and returns false.
	/// ClickScreen calls it once per tap until the queue runs out.
	/// </summary>
	private bool ShowLevelUpNotify()
	{
		if( listLevelUpNotify == null || listLevelUpNotify.Count <= 0 )
		{
			if( NGUITools.GetActive(levelUpNotifyGroup) == true )
			{
				levelUpNotifyGroup.SetActive(false);

				if( LobbyAtlas != null )
				{
					Singleton<AssetManager>.Instance.UnloadAsset(AssetHelper.GetAtlasPath("LobbyAtlas"),true);
					LobbyAtlas.replacement = null;
				}
			}

			return false;
		}
		
		levelUpNotifyGroup.SetActive(true);

		if( LobbyAtlas != null )
		{
			// Points the LobbyAtlas reference at the locally loaded atlas so the notice icon can
			// draw. The empty-queue branch above unloads it and clears the replacement again.
			GameObject LobbyAtlasObj = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetAtlasPath("LobbyAtlas"));
			if( LobbyAtlasObj != null )
			{
				LobbyAtlas.replacement = LobbyAtlasObj.GetComponent<UIAtlas>();
			}
		}
		
		Galnevia.Common.DataTable levelUpTable = ConstDataReader.Instance.GetTable("RANK_UP");
		Galnevia.Common.DataTable levelUpTipTable = ConstDataReader.Instance.GetTable("RANK_UP_TIP");
		// The same queued ID selects both the icon row in RANK_UP and the tip text row in
		// RANK_UP_TIP.
		RANK_UP levelUpRow = levelUpTable.GetRow<RANK_UP>(listLevelUpNotify[0]);
		levelUpNotifysprite.spriteName = levelUpRow.s_ICON;

		int playerLevel = levelUpRow.n_PLAYER_RANK;
		string tip = levelUpTipTable.GetRow<RANK_UP_TIP>(listLevelUpNotify[0]).s_NAME;
		levelUpNotifyLabel.text = tip.Replace("$V1", playerLevel.ToString());
		listLevelUpNotify.RemoveAt(0);
		return true;
	}
	
	
	//突破資料
	private void SetupLevelupInfo(Galnevia.Common.DataTable levelTable)
	{
		int actBefore = levelTable.GetRow<LEVEL_DATA>(playerTempLv).n_MAX_ACT;
		int costBefore = levelTable.GetRow<LEVEL_DATA>(playerTempLv).n_MAX_COST;
		costBefore += ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(DivinaMProtocol.VIPFunction.PartyCost);
		
		beforeLvLabel.text = playerTempLv.ToString();
		beforeAPLabel.text = actBefore.ToString();
		beforeCostLabel.text = costBefore.ToString();

		int expNow = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp;
		int lv = ConstDataUtil.GetPlayerLevel(expNow);
		
		int actAfter = levelTable.GetRow<LEVEL_DATA>(lv).n_MAX_ACT;
		int costAfter = levelTable.GetRow<LEVEL_DATA>(lv).n_MAX_COST;
		costAfter += ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(DivinaMProtocol.VIPFunction.PartyCost);	
		
		if(playerTempLv != lv)
		{
			afterLvLabel.color = Color.green;
			afterLvLabel.effectStyle = UILabel.Effect.Outline;
		}
		
		if(actBefore != actAfter)
		{
			afterAPLabel.color = Color.green;
			afterAPLabel.effectStyle = UILabel.Effect.Outline;
		}
		
		if(costBefore != costAfter)
		{
			afterCostLabel.color = Color.green;
			afterCostLabel.effectStyle = UILabel.Effect.Outline;
		}
		
		afterLvLabel.text = lv.ToString();
		afterAPLabel.text = actAfter.ToString();
		afterCostLabel.text = costAfter.ToString();
	}
	#region 設定獎勵資料	
	/// <summary>
	/// Builds the reward list from dropped items, cards and fragments in that order. Entries left
	/// from an earlier show are cleared first. Pages are removed from its front by ClearAndShowNextRewardPage.
	/// </summary>
	public void SetRewardData()
	{		
		if( rewardDataList != null ){ rewardDataList.Clear(); }
		List<int> dropItemIDList = ModuleBase<SaveDataMgr>.Instance.GetDropItemIDList();
		if( dropItemIDList != null )
		{
			for(int i = 0; i < dropItemIDList.Count; ++i)
			{
				int itemID = dropItemIDList[i];
				// Non-positive item IDs are skipped.
				if( itemID <= 0 ){ continue; }
				
				BattleRewardData rewardData = new BattleRewardData();
				rewardData.iconType = DNMIcon.IconType.ITEM;
				rewardData.rewardItemID = itemID;
				rewardData.isNew = ModuleBase<ItemModule>.Instance.IsFirstGetItem(itemID);
				
				// The list is created on the first entry added, so it stays null when nothing
				// dropped and no earlier list exists.
				if( rewardDataList == null )
				{ rewardDataList = new List<BattleRewardData>(); }
				rewardDataList.Add(rewardData);
			}
		}
		
		List<int> dropCardIDList = ModuleBase<SaveDataMgr>.Instance.GetDropCardIDList();
		if( dropCardIDList != null )
		{
			for(int i = 0; i < dropCardIDList.Count; ++i)
			{
				BattleRewardData rewardData = new BattleRewardData();
				rewardData.iconType = DNMIcon.IconType.CARD;
				rewardData.rewardItemID = dropCardIDList[i];
				rewardData.isNew = ModuleBase<CardModule>.Instance.IsNewCard(dropCardIDList[i]);
				
				if( rewardDataList == null)
				{ rewardDataList = new List<BattleRewardData>(); }
				rewardDataList.Add(rewardData);
			}
		}
		
		List<DropGalleryFragment> fragmentList = ModuleBase<SaveDataMgr>.Instance.GetDropFragmentList();
		if( fragmentList != null )
		{
			for(int i = 0; i < fragmentList.Count; ++i)
			{
				DropGalleryFragment tempFragment = fragmentList[i];
				if( tempFragment == null ){ continue; }
				
				// Each unit of Amount gets its own entry. Example: Amount 3 gives three identical
				// fragment icons.
				for(int j = 0; j < tempFragment.Amount; ++j)
				{
					BattleRewardData rewardData = new BattleRewardData();
					// Fragments use the CARD icon type, and isFragments is what sets them apart
					// from dropped cards.
					rewardData.iconType = DNMIcon.IconType.CARD;
					
					int idx = ConstDataUtil.GetFragmentIDFromMobID(fragmentList[i].SourceMob);
                    //全轉半
                    idx = ConstDataUtil.FullToHalf(idx);

					IIIUSTRATIONS tempFragmentIllustrateRow = ConstDataReader.Instance.GetRow<IIIUSTRATIONS>((int)ConstDataTables.IIIUSTRATIONS, idx);  //怪物源表取配方源id
					// A missing illustration row skips only this unit; the next units and
					// fragments are still read.
					if(tempFragmentIllustrateRow == null){ continue; }
					
					rewardData.rewardItemID = tempFragmentIllustrateRow.n_EXCHANGE_ID;//丟回傳的宿主卡面源表源id
					rewardData.isFragments = true;
					
					if( rewardDataList == null )
					{ rewardDataList = new List<BattleRewardData>(); }
					rewardDataList.Add(rewardData);
				}
			}
		}
	}
	#endregion
	
	
	
	/// <summary>
	/// Runs when getRewardTweener finishes on the spoils page. The reward icons and the gold count
	/// start together.
	/// </summary>
	public void ShowReward()
	{
       SetupReward();
		SetupObtainedGold();
	}


	/// <summary>
	/// Shows the first page of at most MaxRewardCountPerPage entries from rewardDataList. Entries
	/// already shown are removed from the front by ClearAndShowNextRewardPage before it calls this
	/// again.
	/// </summary>
	public void SetupReward()
	{
		// Without a grid there is nothing to show, so the screen may be left right away.
		if( rewardListGrid == null )
		{
			canReturnToMain = true;
			return;
		}
		
		this.tweenerActive = true;
		canReturnToMain = false;
		
		int rewardCount = 0;
		if( rewardDataList != null ){ rewardCount = rewardDataList.Count; }

		if( rewardCount > MaxRewardCountPerPage )
		{
			rewardCount = MaxRewardCountPerPage;
			rewardMoreThanOnePage = true;
		}
		else
		{
			rewardMoreThanOnePage = false;
		}
		
		if( activeRewardTweenerList == null ) { activeRewardTweenerList = new List<BattleSpoilsItem>(); }
		else { activeRewardTweenerList.Clear(); }
		
		GameObject prefab = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject> (ModuleBase<BattleModule>.Instance.BattleRewardFxName);
		for(int i = 0; i < rewardCount; ++i)
		{
			BattleRewardData rewardData = rewardDataList[i];
			if( rewardData == null ) continue;

			GameObject obj = NGUITools.AddChild(rewardListGrid.gameObject, spoilsItemPrefab);
			// The zero-padded index keeps the object names in the same order as the rewards.
			obj.name = string.Format("Reward{0:000}", i);

			BattleSpoilsItem rewardTweener = obj.GetComponent<BattleSpoilsItem>();
			if( rewardTweener == null ) continue;

			rewardTweener.rewardIcon.Type = rewardData.iconType;
			rewardTweener.rewardIcon.UpdateValue(rewardData.rewardItemID);
			// Staggers the icons 0.4 s apart. Example: the first appears at 0.4 s and the tenth at
			// 4.0 s.
			rewardTweener.placeHolder.delay = i * 0.4f + 0.4f;
			rewardTweener.bPuzzle = rewardData.isFragments;
			rewardTweener.bNewRole = rewardData.isNew;
			rewardTweener.rewardID = rewardData.rewardItemID;

			// Assist battles show a chest sprite graded by the reward's intensity.
			if( ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.ASSIST )
			{
				SetAssistBattleChestSpriteData(rewardTweener.chestSprite, rewardData);
			}

			if (prefab != null)
			{
				rewardTweener.AddFx(prefab);
			}
			
			// Only the last icon on the page reports completion, which unlocks the tap that moves
			// on.
			if( i == rewardCount - 1 )
			{
				EventDelegate.Set(rewardTweener.placeHolder.onFinished, RewardShowFinish);
			}

            activeRewardTweenerList.Add(rewardTweener);
		}
		
		rewardListGrid.repositionNow = true;

		rewardPanel.SetActive(true);
		rewardListGrid.gameObject.SetActive( true);

		// An empty page finishes at once because no icon would call RewardShowFinish.
		if( rewardCount == 0 )
		{
			tweenerActive = false;
			canReturnToMain = true;
		}
	}
	
	private void RewardShowFinish()
	{
		this.tweenerActive = false;
		canReturnToMain = true;
	}
	
	/// <summary>
	/// Destroys the current page's icons and drops the entries they showed, then builds the next
	/// page. Example: 13 remaining entries lose 10, and the last 3 are shown with
	/// rewardMoreThanOnePage now false.
	/// </summary>
	private void ClearAndShowNextRewardPage()
	{
		rewardListGrid.gameObject.SetActive( false );
		UIHelper.DestroyChild(rewardListGrid.gameObject);
		
		// With fewer than a full page left, this was the last page, and clearing avoids a
		// RemoveRange past the end of the list.
		if( rewardDataList.Count < MaxRewardCountPerPage )
		{
			rewardDataList.Clear();
		}
		else
		{
			rewardDataList.RemoveRange(0, MaxRewardCountPerPage);
		}
		
		SetupReward();
	}
	
	/// <summary>
	/// Counts the gold label from goldBefore to goldAfter. A zero or negative gain sets the
	/// duration to 0, so the label jumps straight to its end value. currentMoney is left holding
	/// goldAfter.
	/// </summary>
	public void SetupObtainedGold(int goldBefore, int goldAfter, EventDelegate.Callback callBack = null)
	{
		goldLabelTweener.from = goldBefore;
		goldLabelTweener.to = goldAfter;
		int delatGold = goldAfter - goldBefore;
		if( delatGold <= 0 )
		{
			goldLabelTweener.duration = 0;
			obtainedGoldLabel.text = String.Empty;
		}
		else
		{
			obtainedGoldLabel.text = String.Empty;
		}
		
		if(callBack != null)
		{
			// EventDelegate.Set replaces the delegates already on the list with this callback.
			EventDelegate.Set(goldLabelTweener.onFinished, callBack);
		}
		
		goldLabelTweener.ResetToBeginning();
		goldLabelTweener.PlayForward();
		
		this.currentMoney = goldAfter;
	}
	
	
	/// <summary>
	/// Counts only the base gain from zero. The special-kill and time-event bonuses are taken out
	/// here and added back in later steps. Example: OldGold 5000, Gold 5600, BonusMoney 100 and
	/// TimeBonusMoney 50 count 0→450, then 450→550, then 550→600. The gain is clamped at zero after
	/// the bonuses are subtracted.
	/// </summary>
	public void SetupObtainedGold()
	{	
		currentMoney = ModuleBase<SaveDataMgr>.Instance.OldGold;
		int gold = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold;
		
		if(ModuleBase<BattleModule>.Instance.SpecialSkillKill == true)
		{
			gold -= ModuleBase<SaveDataMgr>.Instance.BonusMoney;
		}
		if(ModuleBase<BattleModule>.Instance.TimeEventAchievement == true)
		{
			gold -= ModuleBase<SaveDataMgr>.Instance.TimeBonusMoney;
		}
		if(gold < 0)
		{
			gold = 0;
		}
		SetupObtainedGold(0, gold - currentMoney, ShowSpecialKillSprite);
	}
	

	// show extra kill bonus money
	private void ShowSpecialKillSprite()
	{
		if( ModuleBase<BattleModule>.Instance.SpecialSkillKill == false )
		{
			ShowTimeEventSprite();
			return;
		}

		specialKillAchievementObj.transform.localPosition = GetExtraSpritePos();
		specialKillAchievementObj.SetActive(true);

		TweenScale spectacleScaleTweener = TweenScale.Begin(specialKillAchievementObj, 1.0f, new Vector3(1,1,1));
		spectacleScaleTweener.duration = 0.2f;
		spectacleScaleTweener.from = new Vector3(5,5,1);
		spectacleScaleTweener.to = new Vector3(1,1,1);
		EventDelegate.Add(spectacleScaleTweener.onFinished, SetSpecialKillMoney);
		spectacleScaleTweener.ResetToBeginning();
		spectacleScaleTweener.PlayForward();
	}

	private void SetSpecialKillMoney()
	{
		SetupObtainedGold(currentMoney, currentMoney + ModuleBase<SaveDataMgr>.Instance.BonusMoney, ShowTimeEventSprite);
	}

	// show time event bonus money
	private void ShowTimeEventSprite()
	{
		if( ModuleBase<BattleModule>.Instance.TimeEventAchievement == false )
		{
			return;
		}

		timeSuddenAchievementObj.transform.localPosition = GetExtraSpritePos();
		timeSuddenAchievementObj.SetActive(true);
		
		TweenScale spectacleScaleTweener = TweenScale.Begin(timeSuddenAchievementObj, 1.0f, new Vector3(1,1,1));
		spectacleScaleTweener.duration = 0.2f;
		spectacleScaleTweener.from = new Vector3(5,5,1);
		spectacleScaleTweener.to = new Vector3(1,1,1);
		EventDelegate.Add(spectacleScaleTweener.onFinished, SetTimeEventMoney);
		spectacleScaleTweener.ResetToBeginning();
		spectacleScaleTweener.PlayForward();
	}

	private void SetTimeEventMoney()
	{
		SetupObtainedGold(currentMoney, currentMoney + ModuleBase<SaveDataMgr>.Instance.TimeBonusMoney);
	}

	// show all money directly
	private void SkipShowMoney()
	{
		obtainedGoldLabel.gameObject.SetActive(false);
		goldLabelTweener.duration = 0;
		goldLabelTweener.ResetToBeginning();
		goldLabelTweener.PlayForward();

		if( ModuleBase<BattleModule>.Instance.SpecialSkillKill )
		{
			specialKillAchievementObj.transform.localScale = new Vector3(1, 1, 1);
			TweenScale specialKillScaleTweener = specialKillAchievementObj.GetComponent<TweenScale>();
			if( specialKillScaleTweener != null )
			{
				specialKillScaleTweener.enabled = false;
			}
			specialKillAchievementObj.SetActive(true);
		}
		else
		{
			specialKillAchievementObj.SetActive(false);
		}

		if( ModuleBase<BattleModule>.Instance.TimeEventAchievement )
		{
			timeSuddenAchievementObj.transform.localScale = new Vector3(1, 1, 1);
			TweenScale timeSuddenScaleTweener = timeSuddenAchievementObj.GetComponent<TweenScale>();
			if( timeSuddenScaleTweener != null )
			{
				timeSuddenScaleTweener.enabled = false;
			}
			timeSuddenAchievementObj.SetActive(true);
		}
		else
		{
			timeSuddenAchievementObj.SetActive(false);
		}
	}


	/// <summary>
	/// The diamond cost is BASIC_REVIVE_COST times a factor that is 1 while resultNum is 1.
	/// Example: a variable of 50 shows "X 50". The return value is what Resurrect checks against
	/// the player's diamonds.
	/// </summary>
	private int SetResurrectDiamond()
	{
		int resultNum = 1;
		
		int resurrectHPRate = ConstDataUtil.GetIVariable("BASIC_REVIVE_COST");
		int resultReviveDiamond = resurrectHPRate * (1 + (resultNum - 1));
		resurrectDiamondNumberLabel.text = "X " + resultReviveDiamond.ToString();
		return resultReviveDiamond;
	}	
	
	
	/// <summary>
	/// Shows the diamond-shortage message when the player cannot pay. Otherwise it sends the revive
	/// request, and the result callback given here takes no action.
	/// </summary>
	private void Resurrect(GameObject obj)
	{
		if( ModuleBase<PlayerDataModule>.Instance.TotalDiamond < SetResurrectDiamond() )
		{
			DNMTools.ShowDiamondNotEnoughMessage();
			return;
		}
		
		Action<bool> sendResult = delegate(bool success)
		{
		};
		ModuleBase<BattleModule>.Instance.SendBattleRebornToServer(sendResult);
	}
	
	/// <summary>
	/// Reports a lost battle to the server and ends the game only after the server acknowledges it.
	/// </summary>
	private void GiveUpBattle(GameObject obj)
	{
		Action<bool> sendResult = delegate(bool IsReceive)
		{
			if(IsReceive)
			{
				Singleton<DnmAIModule>.Instance.DoGameOver();
			}
		};
		ModuleBase<BattleModule>.Instance.SendBattleEndToServer(false, false, sendResult);
	}
	#region 助戰戰鬥結果
	/// <summary>
	/// Hides all point labels and their counters, then starts the chain hurt → kill → find → total
	/// → AssistShowFinish once the group's scale tween ends. Kill and find are skipped when they
	/// are zero or less. Hurt and total are always counted.
	/// </summary>
	private void ShowAssistBattleResult(IOperation op)
	{
		if( assistBattleResultGroup == null )
		{ return; }
		
		SetRewardData();

		hurtLabel.gameObject.SetActive(false);
		killLabel.gameObject.SetActive(false);
		findLabel.gameObject.SetActive(false);
		assistTotalLabel.gameObject.SetActive(false);
		
		hurtLabelTweener.gameObject.SetActive(false);
		killLabelTweener.gameObject.SetActive(false);
		findLabelTweener.gameObject.SetActive(false);
		assistTotalLabelTweener.gameObject.SetActive(false);

		hurtLabelGroup.SetActive(true);
		killLabelGroup.SetActive(true);
		findLabelGroup.SetActive(true);
		assistTotalGroup.SetActive(true);
		
		this.tweenerActive = true;
		canReturnToMain = false;
		
		TweenScale resultGroupTweener = assistBattleResultGroup.GetComponent<TweenScale>();
		if( resultGroupTweener != null )
		{
			EventDelegate.Add(resultGroupTweener.onFinished, ShowAssistHurt);
		}
		
		var localPos = assistBattleResultGroup.transform.localPosition;
		if( win )
		{
			localPos.y = -70;
		}
		else
		{
			localPos.y = -70;
		}
		assistBattleResultGroup.transform.localPosition = localPos;
		
		assistBattleResultGroup.SetActive(true);
	}
	
	
	/// <summary>
	/// Activating the tweener's object starts its count from 0 to the stored hurt points.
	/// </summary>
	private void ShowAssistHurt()
	{
		hurtLabel.gameObject.SetActive(true);

		int hurtBefore = 0;
		int hurtAfter = assistHurtPoints;

		hurtLabelTweener.from = hurtBefore;
		hurtLabelTweener.to = hurtAfter;
		EventDelegate.Add(hurtLabelTweener.onFinished, ShowAssistKill);
		hurtLabelTweener.gameObject.SetActive(true);
	}

	private void ShowAssistKill()
	{
		if( assistKillPoints <= 0 )
		{
			ShowAssistFind();
			return;
		}

		killLabel.gameObject.SetActive(true);

		int killBefore = 0;
		int killAfter = assistKillPoints;

		killLabelTweener.from = killBefore;
		killLabelTweener.to = killAfter;
		EventDelegate.Add(killLabelTweener.onFinished, ShowAssistFind);
		killLabelTweener.gameObject.SetActive(true);
	}

	private void ShowAssistFind()
	{
		if( assistFindPoints <= 0 )
		{
			ShowAssistTotal();
			return;
		}
		
		findLabel.gameObject.SetActive(true);

		int findBefore = 0;
		int findAfter = assistFindPoints;

		findLabelTweener.from = findBefore;
		findLabelTweener.to = findAfter;
		EventDelegate.Add(findLabelTweener.onFinished, ShowAssistTotal);
		findLabelTweener.gameObject.SetActive(true);
	}

	private void ShowAssistTotal()
	{
		assistTotalLabel.gameObject.SetActive(true);
	
		assistTotalLabelTweener.from = 0;
		assistTotalLabelTweener.to = assistTotalPoints;
		EventDelegate.Add(assistTotalLabelTweener.onFinished, AssistShowFinish);
		assistTotalLabelTweener.gameObject.SetActive(true);
	}
	
	private void AssistShowFinish()
	{
		tweenerActive = false;
	}

	/// <summary>
	/// Rank 1 to 3 chooses one of three chest sprites, sized 140 by 140 and centered. Any other
	/// rank leaves the sprite as it is.
	/// </summary>
	private void SetAssistBattleChestSpriteData(UISprite targetSprite, BattleRewardData data)
	{
		if( targetSprite == null || data == null ) { return; }
		
		int chestRank = GetAssistBattleChestRank(data);
		switch (chestRank)
		{
		case 1 :
			targetSprite.spriteName = "U_FIGHT__ITEM_01";
			targetSprite.width = 140;
			targetSprite.height = 140;
			targetSprite.gameObject.transform.localPosition = new Vector3(0,0,0);
			break;
		case 2 :
			targetSprite.spriteName = "U_FIGHT__ITEM_01_02";
			targetSprite.width = 140;
			targetSprite.height = 140;
			targetSprite.gameObject.transform.localPosition = new Vector3(0,0,0);
			break;
		case 3 :
			targetSprite.spriteName = "U_FIGHT__ITEM_01_03";
			targetSprite.width = 140;
			targetSprite.height = 140;
			targetSprite.gameObject.transform.localPosition = new Vector3(0,0,0);
			break;
		default :
			break;
		}
	}
	
	/// <summary>
	/// Cards, which include fragment entries, are looked up in CARD_DATA and everything else in
	/// ITEM_DATA. The thresholds are the variables RAID_TREASURE_RANGER2 and RAID_TREASURE_RANGER,
	/// or 2 and 5 by default. Example with the defaults: intensity 2 gives rank 1, 3 or 4 gives
	/// rank 2, and 5 or more gives rank 3. A missing row gives rank 1.
	/// </summary>
	private int GetAssistBattleChestRank(BattleRewardData data)
	{
		if( data.iconType == DNMIcon.IconType.CARD )
		{
			CARD_DATA card_data = ConstDataReader.Instance.GetRow<CARD_DATA>((int)ConstDataTables.CARD_DATA, data.rewardItemID);
			if( card_data == null ) { return 1; }
			
			if( card_data.n_INTENSITY <= ConstDataUtil.GetIVariable("RAID_TREASURE_RANGER2", 2) )
			{ return 1; }
			
			if( card_data.n_INTENSITY >= ConstDataUtil.GetIVariable("RAID_TREASURE_RANGER", 5 ) )
			{ return 3; }
			
			return 2;
		}
		else
		{
			ITEM_DATA item_data = ConstDataReader.Instance.GetRow<ITEM_DATA>((int)ConstDataTables.ITEM_DATA, data.rewardItemID);
			if( item_data == null ) { return 1; }
			
			if( item_data.n_INTENSITY <= ConstDataUtil.GetIVariable("RAID_TREASURE_RANGER2", 2) )
			{ return 1; }
			
			if( item_data.n_INTENSITY >= ConstDataUtil.GetIVariable("RAID_TREASURE_RANGER", 5 ) )
			{ return 3; }
			
			return 2;
		}
	}
	#endregion
	#region 生存戰鬥結果
	/// <summary>
	/// The stage number is filled in at once. The points count starts when the group's scale tween
	/// ends. The group sits at y -40 after a win and y -120 after a loss.
	/// </summary>
	private void ShowSurvivalBattleResult(IOperation op)
	{
		if( survivalBattleResultGroup == null )
		{ return; }
		
		SetRewardData();
		
		
		
		this.tweenerActive = true;
		canReturnToMain = false;

		survivalPointsTweener.gameObject.SetActive(false);
		
		survivalNumberLabel.text = survivalNumber.ToString();

		TweenScale resultGroupTweener = survivalBattleResultGroup.GetComponent<TweenScale>();
		if( resultGroupTweener != null )
		{
			EventDelegate.Add(resultGroupTweener.onFinished, ShowSurvivalPoints);
		}
		
		var localPos = survivalBattleResultGroup.transform.localPosition;
		if( win == true )
		{
			localPos.y = -40;
		}
		else
		{
			localPos.y = -120;
		}
		survivalBattleResultGroup.transform.localPosition = localPos;
		
		survivalBattleResultGroup.SetActive(true);
	}
	
	private void ShowSurvivalPoints()
	{
		survivalPointsTweener.from = 0;
		survivalPointsTweener.to = survivalPoints;
		EventDelegate.Add(survivalPointsTweener.onFinished, SurvivalTweenFinished);
		survivalPointsTweener.gameObject.SetActive(true);
	}
	
	private void SurvivalTweenFinished()
	{
		tweenerActive = false;
	}
	#endregion
	#region PVP戰鬥結果======================================================================
	/// <summary>
	/// Reuses the experience group and bar to show the PVP score. The grade icons start from the
	/// old score, and the level-change page later shows the new grade. If expGroup is missing, only
	/// the empty result group is shown.
	/// </summary>
	private void ShowPVPBattleResult(IOperation op)
	{
		if( pvpBattleResultGroup == null )
		{ return; }
		
		pvpBattleResultGroup.SetActive(true);

        if (expGroup == null)
        {
            return;
        }

        playerNameLabel.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name;
        expGroup.SetActive(true);

        pvpOldScore = ModuleBase<PVPModule>.Instance.MyOldPVPScore;
        pvpNewScore = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.score;

        pvpGrade.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconName(pvpOldScore);
        pvpGradeBackground.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconBackgroundName(pvpOldScore);


        SetupObtainedPVPPoints();
	}
	
	
	/// <summary>
	/// Chooses the gain or loss template and always fills in the absolute change. Example: old 1200
	/// and new 1150 use the loss template with 50.
	/// </summary>
	private void SetupObtainedPVPPoints()
	{
		int before = pvpOldScore;
		int now = pvpNewScore;
		int delat = now - before;
		
		if( delat >= 0 )
		{
			expUIString = ConstDataUtil.GetUIText(738);
			expLabel.text = expUIString.Replace("$V1", delat.ToString());
		}
		else
		{
			expUIString = ConstDataUtil.GetUIText(739);
			delat = -1 * delat;
			expLabel.text = expUIString.Replace("$V1", delat.ToString());
		}
		
		this.tweenerActive = true;
		canReturnToMain = false;
		
		SetupPVPPointProgressTweener(before);
	}
	
	
	/// <summary>
	/// Called after the bar crosses a band boundary. Going up, the bar restarts at the bottom of
	/// the next band. Going down, pvpPointsTemp is the top score of the lower band and that band's
	/// upper bound − 1 equals it, so the bar restarts full.
	/// </summary>
	private void SetupPVPProgress()
	{
		int whichScore = 0;
		if( pvpLevelUp == true )
		{
			whichScore = GetPVPLowerRankScoreByScore(pvpPointsTemp);
		}
		else
		{
			whichScore = GetPVPUpperRankScoreByScore(pvpPointsTemp) - 1;
		}
		
		SetupPVPPointProgressTweener(whichScore);
	}
	
	
	/// <summary>
	/// A band runs from the highest rank point at or below currentPoints to the next rank point −
	/// 1. Example with rank points 0, 1000 and 2000: 1200 lies in the band 1000–1999 (range 999),
	/// so the bar starts at 200/999. A new score of 2100 fills the bar and moves to the 2000 band.
	/// A new score of 900 empties the bar and moves down to 0–999, which starts full and ends at
	/// 900/999.
	/// </summary>
	private void SetupPVPPointProgressTweener(int currentPoints)
	{
		int pointsNow = pvpNewScore;
		int upperRankScore = GetPVPUpperRankScoreByScore(currentPoints) - 1;
		int lowerRankScore = GetPVPLowerRankScoreByScore(currentPoints);

        // max range
        int maxRange = upperRankScore - lowerRankScore;
        // pivot left diff
        int pivotLeftDiff = currentPoints - lowerRankScore;
        // max diff
        int maxDiff = pointsNow - lowerRankScore;

        expProgressTweener.from = (float)(pivotLeftDiff) / (float)maxRange;
		
        // In the top band no higher rank point exists, so the upper lookup returns 0, making upper
        // −1. The bar is shown full and the chain ends.
        if (currentPoints > upperRankScore)
		{
			expProgressTweener.from = 1;
			expProgressTweener.to = 1;
			EventDelegate.Add(expProgressTweener.onFinished, ShowPVPLevelChange, true);
		}
        else if (pointsNow > upperRankScore)
		{
			pvpPointsTemp = upperRankScore + 1;
			pvpLevelUp = true;
            expProgressTweener.to = 1;
			EventDelegate.Add(expProgressTweener.onFinished, SetupPVPProgress, true);
		}
        else if (pointsNow < lowerRankScore)
		{
			pvpPointsTemp = lowerRankScore - 1;
			pvpLevelUp = false;
            expProgressTweener.to = 0;
            EventDelegate.Add(expProgressTweener.onFinished, SetupPVPProgress, true);
		}
		else
		{
            expProgressTweener.to = (float)(maxDiff) / (float)maxRange;
			EventDelegate.Add(expProgressTweener.onFinished, ShowPVPLevelChange, true);
		}

        expProgressTweener.ResetToBeginning();
        expProgressTweener.PlayForward();
    }
	
	
	/// <summary>
	/// Allows the screen to be left first. The buff is shown only when the new buff is non-zero,
	/// differs from the one held before the battle, and has a non-empty name.
	/// </summary>
	private void ShowPVPGetBonusBuff()
	{
		canReturnToMain = true;
		
		if( ModuleBase<PVPModule>.Instance.MyOldPVPBonusBuffID == ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.Buff ||
		   ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.Buff == 0 )
		{
			return;
		}

		if( pvpBonusBuffGroup == null )
		{ return; }

		string buffName = ModuleBase<PVPModule>.Instance.GetPVPBuffName(ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.Buff);
		if( buffName == string.Empty ) { return; }
		
		pvpBonusBuffName.text = buffName;
		pvpBonusBuffGroup.SetActive(true);
	}
	
	
	/// <summary>
	/// Ends the bar animation. When the grade ID did not change, it goes straight to the buff step.
	/// Otherwise it shows the new grade's name, icons and effect, and canReturnToMain stays false
	/// until the next tap hides this group and runs ShowPVPGetBonusBuff.
	/// </summary>
	private void ShowPVPLevelChange()
	{
		tweenerActive = false;
		int oldRank = GetPVPGradeByScore(pvpOldScore);
		int newRank = GetPVPGradeByScore(pvpNewScore);

        if (newRank == oldRank)
        {
            ShowPVPGetBonusBuff();
            return;
        }
		
		if( pvpLevelChangeGroup == null )
		{ return; }
		
		string rankName = ModuleBase<PVPModule>.Instance.GetGradeName(pvpNewScore);
		if(rankName == string.Empty) { return; }
		
		string tempLevelStr = ConstDataUtil.GetUIText(399);
		pvpLevelName.text = tempLevelStr.Replace("$V1",rankName);
        pvpLevelupGrade.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconName(pvpNewScore);
        pvpLevelupGradeBackground.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconBackgroundName(pvpNewScore);
		pvpLevelChangeGroup.SetActive(true);

        PVPRankEffect.Execute(null);
		var effect = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_023_FX_01"));
		if (effect != null)
			NGUITools.AddChild(PVPRankGroup, effect);
	}
    #endregion

    //當在戰鬥結束點下的時候呼叫返回
	public void ClickScreen(GameObject obj = null)
	{
		// Taps are ignored while an animation runs or during the cooldown after a skip.
		if( tweenerActive == true ) { return; }
		if( bClickCD == true ) { return; }
		
		switch (curResultType)
		{
		case BattleType.Normal :
		case BattleType.Activity:
		{
			// A normal win advances one step per tap: rank notices in turn, then the party's
			// experience icons, then each leveled-up actor, then the spoils page, then any further
			// reward pages. The screen is left once canReturnToMain is set.
			if( win == true )
			{
                if( battleSpoilsGroup.activeSelf == false )
				{
					#region 戰鬥結果頁
					// Each tap shows the next queued notice. When the queue is empty,
					// ShowLevelUpNotify hides the group, and the stats group is shown.
					if( NGUITools.GetActive(levelUpNotifyGroup) == true )
					{
						ShowLevelUpNotify();
						if( levelUpStatsGroup != null )
						{
							levelUpStatsGroup.SetActive(true);
						}
						return;
					}
					
					if( m_bShowActorExp == false )
					{
						NGUITools.SetActive(levelUpStatsGroup, false);
						NGUITools.SetActive(m_GroupActorInfo, true);
						ShowActorExp();
						m_bShowActorExp = true;
						return;
					}

					// Shows the next leveled-up actor. It replays the before and after panel
					// tweens, moves the actor's model under m_ModelRoot at the origin with unit
					// scale, sets it to idle, draws it in black with the replacement shader, and
					// moves it to the model root's layer. It then removes the ID and fills in the
					// stat labels.
					if( m_vActorLvUp != null && m_vActorLvUp.Count > 0 )
					{
						NGUITools.SetActive(expGroup,false);
						NGUITools.SetActive(m_GroupActorInfo, false);
						NGUITools.SetActive(m_GroupActorLevelUp, true);

						NGUITools.SetActiveChildren(m_ModelRoot, false);
						if( m_TwXBefore != null )
						{
							m_TwXBefore.ResetToBeginning();
							m_TwXBefore.PlayForward();
						}
						if( m_TwABefore != null )
						{
							m_TwABefore.ResetToBeginning();
							m_TwABefore.PlayForward();
						}
						if( m_TwXAfter != null )
						{
							m_TwXAfter.ResetToBeginning();
							m_TwXAfter.PlayForward();
						}
						if( m_TwAAfter != null )
						{
							m_TwAAfter.ResetToBeginning();
							m_TwAAfter.PlayForward();
						}
						long nActorID = m_vActorLvUp[0];
						DnmAIStateMachine AIMachine = Singleton<DnmAIModule>.Instance.GetAIMachine(nActorID);
						if( AIMachine != null && AIMachine.m_Behaviour != null && m_ModelRoot != null )
						{
                            if (AIMachine.m_Behaviour != null)
                            {
								NGUITools.SetActive(AIMachine.m_ActorObj, true);

								if( AIMachine.m_Behaviour.m_Behaviour != null )
								{
									AIMachine.m_Behaviour.m_Behaviour.HideOther();
								}

								// Begin with zero duration returns the actor's TweenColor, and
								// disabling it keeps any color tween from running on the shown
								// model.
								TweenColor tweenColor = UITweener.Begin<TweenColor>(AIMachine.m_ActorObj, 0);
								if( tweenColor != null )
								{
									tweenColor.enabled = false;
								}
								ActorIdleCommand cmd = new ActorIdleCommand();
								cmd.commandType = ActorCommandType.Idle;
								AIMachine.m_Behaviour.DoCmd(cmd);
							}

							Transform Trans = AIMachine.m_Behaviour.CachedTransform;
							Trans.parent = m_ModelRoot.transform;
							Trans.localPosition = Vector3.zero;
							Trans.localRotation = Quaternion.identity;
							Trans.localScale = Vector3.one;
							if( AIMachine.m_ActorObj != null )
							{
								Actor3DUpgradeInfo Info = AIMachine.m_ActorObj.GetComponent<Actor3DUpgradeInfo>();
								if( Info != null )
								{
									Shader ShaderBlack = Shader.Find("Custom/Simple RGBColor");
									if( ShaderBlack != null )
									{
										Info.UseLightProbes(false);
										Info.ReplaceShader(ShaderBlack);
										Info.ReplaceColor(Color.black);
									}
								}
								NGUITools.SetLayer(AIMachine.m_ActorObj, m_ModelRoot.layer);
							}
						}

						m_vActorLvUp.RemoveAt(0);
						UpdateActorLevelUpData(nActorID);
						return;
					}
					#endregion
					// With every result page done, it switches to the spoils page. The rewards
					// start when getRewardTweener finishes.
					battleResultGroup.SetActive(false);
					expGroup.SetActive(false);
					levelUpStatsGroup.SetActive(false);
					
					EventDelegate.Set(getRewardTweener.onFinished, ShowReward);
					battleSpoilsGroup.SetActive(true);
					return;
				}
				
				if( rewardMoreThanOnePage == true )
				{
					ClearAndShowNextRewardPage();
					return;
				}
			}
		}
			break;
		case BattleType.ASSIST :
		{
			// 處理助戰戰鬥結果的點擊操作
			if( battleResultGroup.activeSelf == true && tweenerActive == false)
			{
				battleResultGroup.SetActive(false);
				
				EventDelegate.Set(getRewardTweener.onFinished, ShowReward);
				battleSpoilsGroup.SetActive(true);
				return;
			}
		}
			break;
		case BattleType.Living :
		{
			// Survival battles go from the result page straight to the spoils page, then page
			// through the rewards.
			if( battleSpoilsGroup.activeSelf == false )
			{
				battleResultGroup.SetActive(false);
				expGroup.SetActive(false);
				levelUpStatsGroup.SetActive(false);
				survivalBattleResultGroup.SetActive(false);
				
				EventDelegate.Set(getRewardTweener.onFinished, ShowReward);
				battleSpoilsGroup.SetActive(true);
				return;
			}
			
			if( rewardMoreThanOnePage == true )
			{
				ClearAndShowNextRewardPage();
				return;
			}
		}
			break;
		case BattleType.PVP :
		{			
			// A tap on the rank-change page hides it and moves on to the buff step, which also
			// allows the next tap to leave.
			if( pvpLevelChangeGroup.activeSelf == true )
			{
				pvpLevelChangeGroup.SetActive(false);
				ShowPVPGetBonusBuff();
				return;
			}
		}
			break;
		default:
			break;
		}
		
		if( false == canReturnToMain ){ return; }
		
        // A lost assist battle always ends the game. Other results first offer the teammate popup
        // when teammate info is held, and end the game only when there is none.
        if (!win && curResultType == BattleType.ASSIST)
        {
            Singleton<DnmAIModule>.Instance.DoGameOver();
        }
        else if (!ShowInviteTeammate())
        {
            Singleton<DnmAIModule>.Instance.DoGameOver();
        }
    }
	
	/// <summary>
	/// Does nothing unless an animation is running. It starts the 0.5 s cooldown so the taps of the
	/// double tap do not also advance a page.
	/// </summary>
	private void SkipTween(GameObject obj = null)
	{
		if( !tweenerActive )
		{
			return;
		}
		
		bClickCD = true;
		
		switch (curResultType)
		{	
		case BattleType.Normal :
		case BattleType.Activity:
		{
			// setting values directly
			if( expGroup.activeSelf == true )
			{
				Galnevia.Common.DataTable levelTable = ConstDataReader.Instance.GetTable("LEVEL_DATA");
				
				// Puts the bar at the current experience's place within its level and plays the
				// rest in 0.1 s from where it is, then runs ShowLevelUp. Example: Exp 1150 with
				// the next level's TOTALEXP 1500 and EXP 500 gives 150/500 = 0.3.
				int expBefore = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp;
				int lv = ConstDataUtil.GetPlayerLevel(expBefore);
				int expTotalBefore = levelTable.GetRow<LEVEL_DATA>(lv + 1).n_TOTALEXP;
				int expMaxBefore = levelTable.GetRow<LEVEL_DATA>(lv + 1).n_EXP;
				int temp = expMaxBefore - (expTotalBefore - expBefore);

				if(playerTempLv >= ConstDataUtil.MAX_LEVEL)
				{
					expProgressTweener.to = 1;
				}
				else
				{
					expProgressTweener.to = (float)(temp)/(float)expMaxBefore;
				}
				
				expProgressTweener.duration = 0.1f;
				EventDelegate.Add(expProgressTweener.onFinished, ShowLevelUp, true);
				expProgressTweener.PlayForward();
				
			}
			else if( battleSpoilsGroup.activeSelf )
			{
				// On the spoils page it shows the full gold and the earned sprites, and ends the
				// reward effects. The animation is marked finished only if the current page has
				// icons.
				SkipShowMoney();
				if(activeRewardTweenerList != null && activeRewardTweenerList.Count > 0)
				{
					foreach(BattleSpoilsItem tempSpoilsTweener in activeRewardTweenerList)
					{
						if(tempSpoilsTweener == null){continue;}
						tempSpoilsTweener.SkipFx();
					}
					tweenerActive = false; 
					canReturnToMain = true;
				}
			}
			else
			{ return; }
		}
			break;
		case BattleType.ASSIST :
		{
			if( assistBattleResultGroup.activeSelf == true )
			{
				// Stops the counters and writes the final numbers directly. Hurt, kill and find
				// appear only when positive; the total appears even at zero.
				hurtLabelTweener.enabled = false;
				killLabelTweener.enabled = false;
				findLabelTweener.enabled = false;
				assistTotalLabelTweener.enabled = false;
				
				if( assistHurtPoints > 0 )
				{
					hurtLabel.gameObject.SetActive(true);
					UILabel showLabel = hurtLabelTweener.GetComponent<UILabel>();
					if( showLabel != null )
					{
						showLabel.text = assistHurtPoints.ToString();
						hurtLabelTweener.gameObject.SetActive(true);
					}
				}
				
				if( assistKillPoints > 0 ) 
				{ 
					killLabel.gameObject.SetActive(true);
					UILabel showLabel = killLabelTweener.GetComponent<UILabel>();
					if( showLabel != null )
					{
						showLabel.text = assistKillPoints.ToString();
						killLabelTweener.gameObject.SetActive(true);
					}
				}
				
				if( assistFindPoints > 0 ) 
				{ 
					findLabel.gameObject.SetActive(true);
					UILabel showLabel = findLabelTweener.GetComponent<UILabel>();
					if( showLabel != null )
					{
						showLabel.text = assistFindPoints.ToString();
						findLabelTweener.gameObject.SetActive(true);
					}
				}
				
				if( assistTotalPoints >= 0 ) 
				{ 
					assistTotalLabel.gameObject.SetActive(true);
					UILabel showLabel = assistTotalLabelTweener.GetComponent<UILabel>();
					if( showLabel != null )
					{
						showLabel.text = assistTotalPoints.ToString();
						assistTotalLabelTweener.gameObject.SetActive(true);
					}
				}
				
				tweenerActive = false;
			}
			
			if( battleSpoilsGroup.activeSelf == true )
			{
				SkipShowMoney();
				
				if(activeRewardTweenerList != null && activeRewardTweenerList.Count > 0)
				{
					foreach(BattleSpoilsItem tempSpoilsTweener in activeRewardTweenerList)
					{
						if(tempSpoilsTweener == null){continue;}
						tempSpoilsTweener.SkipFx();
					}
					
					tweenerActive = false;
					canReturnToMain = true;
				}
			}
			else
			{ return; }
		}
			break;
		case BattleType.PVP:
		{
			if( expGroup.activeSelf == true )
			{
				// Sends the bar to the new score's place in its band in 0.1 s. Example with bands
				// at 1000 and 2000: a score of 1500 gives 500/999.
				int currentCore = pvpNewScore;
				
				int maxOfPoints = GetPVPUpperRankScoreByScore(currentCore) - 1;
				int minOfPoints = GetPVPLowerRankScoreByScore(currentCore);
				
				int maxRange = maxOfPoints - minOfPoints;
				int nowRange = currentCore - minOfPoints;
				
                expProgressTweener.to = (float)(nowRange) / (float)maxRange;

                expProgressTweener.duration = 0.1f;
				EventDelegate.Add(expProgressTweener.onFinished, ShowPVPLevelChange, true);
				expProgressTweener.PlayForward();
			}
		}
			break;
		case BattleType.Living :
		{
			// Shows the survival group at full scale with its tween stopped, and writes the final
			// points into the counter's label.
			TweenScale resultGroupTweener = survivalBattleResultGroup.GetComponent<TweenScale>();
			if( resultGroupTweener != null )
			{
				resultGroupTweener.enabled = false;
			}
			survivalBattleResultGroup.transform.localScale = new Vector3(1, 1, 1);
			survivalBattleResultGroup.SetActive(true);
			
			survivalPointsTweener.enabled = false;
			UILabel showLabel = survivalPointsTweener.GetComponent<UILabel>();
			if( showLabel != null )
			{
				showLabel.text = survivalPoints.ToString();
			}
			survivalPointsTweener.gameObject.SetActive(true);
			
			tweenerActive = false;
		}
			break;
		default:
			break;
		}
	}
    /// <summary>
    /// Clears the tap cooldown at once instead of waiting for Update.
    /// </summary>
    private void UnLockClick()
    {
        bClickCD = false;
    }
	/// <summary>
	/// Scans the PVP rows in table order and returns the first n_RANKPOINT greater than score, or 0
	/// if there is none. Example with rank points 0, 1000 and 2000: 1200 gives 2000, and 2500 gives
	/// 0.
	/// </summary>
	private int GetPVPUpperRankScoreByScore(int score)
	{
		List<PVP> pvpList = ConstDataReader.Instance.GetTable("PVP").ListRows<PVP>();
		foreach( var item in pvpList )
		{
			if(score < item.n_RANKPOINT)
			{
				return item.n_RANKPOINT;
			}
		}
		return 0;
	}
	
	
	/// <summary>
	/// Scans the PVP rows from the last row backwards and returns the first n_RANKPOINT at or below
	/// score. Example: 1200 gives 1000. A score below every rank point gives 0.
	/// </summary>
	private int GetPVPLowerRankScoreByScore(int score)
	{
		List<PVP> pvpList = ConstDataReader.Instance.GetTable("PVP").ListRows<PVP>();
		pvpList.Reverse();
		foreach( var item in pvpList )
		{
			if(score >= item.n_RANKPOINT)
			{
				return item.n_RANKPOINT;
			}
		}
		
		return 0;
	}
	
	
	/// <summary>
	/// Same backward scan as the lower bound, but returns the row's n_ID, which is compared to
	/// detect a rank change.
	/// </summary>
	private int GetPVPGradeByScore(int score)
	{
		List<PVP> pvpList = ConstDataReader.Instance.GetTable("PVP").ListRows<PVP>();
		pvpList.Reverse();
		
		foreach( var item in pvpList )
		{
			if(score >= item.n_RANKPOINT)
			{
				return item.n_ID;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Replaces any earlier win effect with a new instance under the result group.
	/// FXPlayEndDetector calls the result routine when the effect ends. The -= before += keeps the
	/// routine from being subscribed twice on a reused detector. A missing prefab runs the routine
	/// at once with a null operation.
	/// </summary>
	private void ShowWinFx(System.Action<IOperation> onFinishCallback)
	{	
		if( winFxObject != null )
		{ NGUITools.DestroyImmediate(winFxObject); }
		
		string fxName = ModuleBase<BattleModule>.Instance.BattleWinFxName;

		GameObject winFx = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(fxName);
		if( winFx == null )
		{
			onFinishCallback.Invoke(null);
			return;
		}

		winFxObject = NGUITools.AddChild(battleResultGroup, winFx);

		if( winFxObject != null )
		{
			FXPlayEndDetector fxEndDetector = winFxObject.GetComponent<FXPlayEndDetector>();
			if( fxEndDetector == null )
			{
				fxEndDetector = winFxObject.AddComponent<FXPlayEndDetector>();
			}
			
			fxEndDetector.IsDestroyAfterPlayEnd = false;
			fxEndDetector.Execute();
			fxEndDetector.onFinishCallback -= onFinishCallback;
			fxEndDetector.onFinishCallback += onFinishCallback;
		}
		else
		{
			onFinishCallback.Invoke(null);
		}
	}
	
	/// <summary>
	/// Same flow as ShowWinFx for the lose effect, with the instance raised to y 36.
	/// </summary>
	private void ShowLoseFx(System.Action<IOperation> onFinishCallback)
	{		
		if( loseFxObject != null )
		{ NGUITools.DestroyImmediate(loseFxObject); }
		
		string fxName = ModuleBase<BattleModule>.Instance.BattleLoseFxName;
		
		GameObject loseFx = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(fxName);
		if( loseFx == null )
		{
			onFinishCallback.Invoke(null);
			return;
		}
		loseFxObject = NGUITools.AddChild(battleResultGroup, loseFx);
		Vector3 pos = loseFxObject.transform.localPosition;
		pos.y = 36;
		loseFxObject.transform.localPosition = pos;
		if( loseFxObject != null )
		{
			FXPlayEndDetector fxEndDetector = loseFxObject.GetComponent<FXPlayEndDetector>();
			if( fxEndDetector == null )
			{
				fxEndDetector = loseFxObject.AddComponent<FXPlayEndDetector>();
			}
			
			fxEndDetector.IsDestroyAfterPlayEnd = false;
			fxEndDetector.Execute();
			fxEndDetector.onFinishCallback -= onFinishCallback;
			fxEndDetector.onFinishCallback += onFinishCallback;
		}
		else
		{
			onFinishCallback.Invoke(null);
		}
	}
	
	//討伐時的邀請隊友
	private bool ShowInviteTeammate()
	{
		// Without teammate info it returns false so the caller ends the game. Otherwise it closes
		// this screen, opens the teammate brief, and clears the stored info so it is not offered
		// again.
		AdventurerInfo info = ModuleBase<SocialModule>.Instance.CurrentTeammateInfo;
		if(info == null)
		{return false;}
		
		Singleton<UIManager>.Instance.Close( UIName.Battle_Result, false );
		Singleton<UIManager>.Instance.Popup( UIName.Social_ComradeBrief, info, false, false, false );
		
		ModuleBase<SocialModule>.Instance.ClearCurrentTeammateInfo();

		return true;
	}
	

	/// <summary>
	/// Hands out the extra-sprite slot positions in child order, refilling the list when it is
	/// empty. Example: with two children, the special-kill sprite takes the first slot and the
	/// time-event sprite the second. With no group it returns the origin.
	/// </summary>
	private Vector3 GetExtraSpritePos()
	{
		if( extraSpritePosList == null || extraSpritePosList.Count <= 0 )
		{
			InitExtraSpritePosList();
		}
		
		if( extraSpritePosList == null ) { return new Vector3(0,0,0); }
		
		Vector3 returnValue = extraSpritePosList[0];
		extraSpritePosList.RemoveAt(0);
		
		return returnValue;
	}

	// init extra sprite positions
	private void InitExtraSpritePosList()
	{
		// Copies the local positions of the group's children in order. A null child stops the
		// copy.
		if( extraSpriteGroup == null ) { return; }

		if( extraSpritePosList == null )
		{
			extraSpritePosList = new List<Vector3>();
		}

		for(int i = 0; i < extraSpriteGroup.transform.childCount; ++i)
		{
			Transform child = extraSpriteGroup.transform.GetChild(i);
			if( child == null ) { return; }
			extraSpritePosList.Add(child.localPosition);
		}
	}

	/// <summary>
	/// Adds one experience icon per party slot that holds a card. ActorExpInfo.SetData fills the
	/// icon and reports whether that card leveled up, and those cards' unique IDs are queued for
	/// the level-up pages in ClickScreen. The method returns early if the group, grid, party,
	/// member list or icon prefab is missing.
	/// </summary>
	public void ShowActorExp()
	{	
		if( m_GroupActorInfo == null )
		{ return; }
		m_GridActor = m_GroupActorInfo.GetComponent<UIGrid>();
		if( m_GridActor == null )
		{ return; }
		PartyItem CurrentParty = ModuleBase<BattleModule>.Instance.GetParty();
		if( CurrentParty == null )
		{ return; }
		if( CurrentParty.MemberList == null )
		{ return; }
		if( m_PrefabActorIcon == null )
		{ return; }

		if( m_vActorLvUp == null )
		{ m_vActorLvUp = new List<long>(); }

		for(int i = 0; i < CurrentParty.MemberList.Count; i++)
		{
			CardSlot SlotData = CurrentParty.MemberList[i];
			if( SlotData == null )
			{ continue; }
			
			CardItem CData = SlotData.CurrentItem;
			if( CData == null )
			{ continue; }

			GameObject IconObj = NGUITools.AddChild(m_GroupActorInfo, m_PrefabActorIcon);
			if( IconObj == null )
			{ continue; }
			
			ActorExpInfo ExpInfo = IconObj.GetComponent<ActorExpInfo>();
			if( ExpInfo == null )
			{ continue; }

			bool bLevelUp = ExpInfo.SetData(CData);
			m_GridActor.AddChild(IconObj.transform);

			if( m_vActorLvUp != null && bLevelUp == true )
			{
				m_vActorLvUp.Add(CData.UniqueID);
			}
		}
		m_GridActor.repositionNow = true;
	}

	/// <summary>
	/// The "before" labels come from the saved level-up data. The "after" data is first refreshed
	/// from the card as it is now, then written out. A changed level, attack, defense or HP is
	/// drawn green with an outline.
	/// </summary>
	public void UpdateActorLevelUpData(long nActorID)
	{
		ActorLevelUpData data = ModuleBase<SaveDataMgr>.Instance.GetActorLevelUpData(nActorID);
		if( data == null )
		{ return; }

		if( data.m_BeforeData != null )
		{
			if( m_LabBeforeLV != null )
			{ m_LabBeforeLV.text = string.Format("{0}/{1}", data.m_BeforeData.m_nLV.ToString(), data.m_BeforeData.m_nMaxLV.ToString()); }
			if( m_LabBeforeAtk != null )
			{ m_LabBeforeAtk.text = data.m_BeforeData.m_nAtk.ToString(); }
			if( m_LabBeforeDef != null )
			{ m_LabBeforeDef.text = data.m_BeforeData.m_nDef.ToString(); }
			if( m_LabBeforeHP != null )
			{ m_LabBeforeHP.text = data.m_BeforeData.m_nHP.ToString(); }
		}

		CardItem actor = ModuleBase<CardModule>.Instance.FindCardByUID(nActorID);
		if( data.m_AfterData != null && actor != null)
		{
			data.m_AfterData.SetData(actor);
			if( m_LabAfterNowLV != null && m_LabAfterMaxLV != null && m_LabAfterAtk != null
				&& m_LabAfterDef != null && m_LabAfterHP != null )
			{
				m_LabAfterNowLV.text = data.m_AfterData.m_nLV.ToString();
				m_LabAfterMaxLV.text = string.Format("/{0}", data.m_AfterData.m_nMaxLV.ToString());
				if (data.m_AfterData.m_nLV != data.m_BeforeData.m_nLV)
				{
					m_LabAfterNowLV.color = Color.green;
					m_LabAfterNowLV.effectStyle = UILabel.Effect.Outline;
				}

				m_LabAfterAtk.text = data.m_AfterData.m_nAtk.ToString();
				if( data.m_AfterData.m_nAtk.ToString() != data.m_BeforeData.m_nAtk.ToString() )
				{
					m_LabAfterAtk.color = Color.green;
					m_LabAfterAtk.effectStyle = UILabel.Effect.Outline;
				}

				m_LabAfterDef.text = data.m_AfterData.m_nDef.ToString();
				if( data.m_AfterData.m_nDef.ToString() != data.m_BeforeData.m_nDef.ToString() )
				{
					m_LabAfterDef.color = Color.green;
					m_LabAfterDef.effectStyle = UILabel.Effect.Outline;
				}

				m_LabAfterHP.text = data.m_AfterData.m_nHP.ToString();
				if( data.m_AfterData.m_nHP.ToString() != data.m_BeforeData.m_nHP.ToString() )
				{
					m_LabAfterHP.color = Color.green;
					m_LabAfterHP.effectStyle = UILabel.Effect.Outline;
				}
			}
		}
	}
}

/*
 * Sets up the game once at startup and resets shared state on every scene load. Awake fixes input,
 * screen and frame-rate settings and points the login and asset services at configured URLs. It
 * then registers the constant-data tables, game modules, UI fade transitions, tutorial scripts and
 * audio channels, in that order. OnLevelWasLoaded resets the UI and sound effects, frees cached
 * assets except the bundle of the current music track, and runs scene-specific steps chosen by
 * scene name. Player data is saved locally on quit, on pause, and on loading the main or battle
 * scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Galnevia.Common;
using Galnevia.Tutorial;
using DnmAI;

public class GameSystem : MonoBehaviour {
	// 将要退出遊戲
	public static bool isApplicationQuit = false;
	/// <summary>
	/// Runs once per GameSystem object. DontDestroyOnLoad keeps that object, and the components
	/// added to it, alive across scene loads until OnLevelWasLoaded destroys it on a return to
	/// 1AppStartup.
	/// </summary>
	protected virtual void Awake() {
        // With multi-touch off, Unity reports only one touch at a time.
        Input.multiTouchEnabled = false;
		DontDestroyOnLoad(gameObject);
		// AutoRotation with both portrait flags off lets the screen turn only between the two
		// landscape orientations.
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Application.backgroundLoadingPriority = ThreadPriority.Normal;
		Application.targetFrameRate = 30;
		WebMediator.Install();
		WebMediator.UpdateUserAgent(Config.UserAgent);
		WebMediator.MakeTransparentWebViewBackground();

		Singleton<LoginServerService>.Instance.ServerUrl = Config.LoginServerURL;

		// The asset manager receives the patch URL, the name of the version list file, a CSV
		// parser for that list and an NGUI cache; the fourth argument is passed as null.
		Singleton<AssetManager>.Instance.Initialize(
			Config.PatchURL,
			"UpdateFileList.txt",
			new CSVAssetVersionParser(),
			null,
			new NGUICache()
		);
		// The flag is set before RegisterConstData rebuilds the table registry.
		ConstDataReader.Instance.useUnregistedTables = false;
		RegisterConstData();

		RegisterModule();
		RegisterUITransition();
		RegisterTutorial();

		// Resulting volumes: background music 0.5, sound effects 0.25, and cosmetic effects 0.25 ×
		// 2 = 0.5.
		const float BGM_V = 0.5f;
		const float SE_V = 0.25f;
		Singleton<AudioManager>.Instance.CreateChannel<BGMChannel>((int)AudioChannelDefine.BGMChannel, BGM_V);
		Singleton<AudioManager>.Instance.CreateChannel<SoundEffectChannel>((int)AudioChannelDefine.SEChannel, SE_V);
		Singleton<AudioManager>.Instance.CreateChannel<SoundEffectChannel>((int)AudioChannelDefine.CosmeticSEChannel, SE_V * 2);
		// The component is added to this persistent object, so it survives scene loads along with
		// it and is destroyed with it in the startup branch below.
		gameObject.AddComponent<CGoogleAnalytics>();
	}
	/// <summary>
	/// Unity calls this after each scene load. Scene names are matched as exact strings, so a
	/// renamed scene no longer enters its branch.
	/// </summary>
	private void OnLevelWasLoaded(int level) {
		// True only when the loaded scene is 6Battle3DScene; false for every other scene.
		Actor3DUpgradeInfo.isLegacy = Application.loadedLevelName == "6Battle3DScene";

		Singleton<UIManager>.Instance.ResetManager();
		// Only the two effect channels are cleared. The BGM channel is left alone here, which is
		// why its bundle is kept out of the asset clean below.
		Singleton<AudioManager>.Instance.Clear((int)AudioChannelDefine.SEChannel);
		Singleton<AudioManager>.Instance.Clear((int)AudioChannelDefine.CosmeticSEChannel);
		//清資源----
		List<string> exclueBundles = new List<string>();
		// The as cast yields null if the channel is missing or is not a BGMChannel; in that case
		// the clean receives an empty exclusion array.
		BGMChannel bgmChannel = Singleton<AudioManager>.Instance.FindChannel((int)AudioChannelDefine.BGMChannel) as BGMChannel;
		if (bgmChannel != null) {
			exclueBundles.Add(AssetHelper.GetBGMPath(bgmChannel.PlayingAudioName));
		}

		// The array holds either no path or one path: the bundle path of the music track now
		// playing.
		Singleton<AssetManager>.Instance.Clean(exclueBundles.ToArray(), false);

		DnmAIModule.OnClear();

		// Runs after Clean and DnmAIModule.OnClear have dropped their references, so the assets
		// they released can be unloaded in this pass; the forced collection then reclaims managed
		// memory.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		// Back at the startup scene, tutorial, patching and loaded constant data are all stopped
		// or cleared.
		if (Application.loadedLevelName == "1AppStartup") {
			TutorialManager.Instance.StopTutorial();
			DNMPatchManager.Instance.Stop();
			ConstDataReader.Instance.Clear();

			//清掉遺留物體
			NGUITools.Destroy(gameObject);
		}
		if (Application.loadedLevelName == "4Main") {
			// Entering 4Main always resets the time scale to 1, whatever value a previous scene
			// left behind, for example 0 for a pause.
			Time.timeScale = 1f;

			DNMTools.PlayBGM(ConstDataUtil.DefaultBGM);
			// Local player data is saved on loading 4Main and 6Battle3DScene, but not on other
			// scenes.
			ModuleBase<PlayerDataModule>.Instance.SaveLocalData();
		}
		else if (Application.loadedLevelName == "6Battle3DScene") {
			ModuleBase<PlayerDataModule>.Instance.SaveLocalData();
		}
	}

	/// <summary>
	/// The save runs before the flag is set, so isApplicationQuit is still false while saving.
	/// </summary>
	private void OnApplicationQuit() {
		ModuleBase<PlayerDataModule>.Instance.SaveLocalData();
		isApplicationQuit = true;
	}

	/// <summary>
	/// Unity passes true when the app goes to the background and false when it resumes; only going
	/// to the background triggers a save.
	/// </summary>
	void OnApplicationPause(bool isPause) {
		if (isPause == true) {
			ModuleBase<PlayerDataModule>.Instance.SaveLocalData();
		}
	}

	/// <summary>
	/// The method is static, so it can be called without a GameSystem instance. Each call first
	/// clears the registered tables, so a repeat call rebuilds the registry from scratch. Each line
	/// binds one ConstDataTables id to the row class used to read that table. A new table therefore
	/// needs both an id in ConstDataTables and a line here.
	/// </summary>
	public static void RegisterConstData() {
		ConstDataReader.Instance.CleanRegistedTables();
		ConstDataReader.Instance.RegisterTableType<VARIABLE_INTEGER>((int)ConstDataTables.VARIABLE_INTEGER);
		ConstDataReader.Instance.RegisterTableType<VARIABLE_FLOT>((int)ConstDataTables.VARIABLE_FLOT);
		ConstDataReader.Instance.RegisterTableType<FOUNTAIN_SUCCESS>((int)ConstDataTables.FOUNTAIN_SUCCESS);
		ConstDataReader.Instance.RegisterTableType<FOUNTAIN_LIMIT>((int)ConstDataTables.FOUNTAIN_LIMIT);
		ConstDataReader.Instance.RegisterTableType<MYSTERY_FOUNTAIN>((int)ConstDataTables.MYSTERY_FOUNTAIN);
		ConstDataReader.Instance.RegisterTableType<MINE_LIMIT>((int)ConstDataTables.MINE_LIMIT);
		ConstDataReader.Instance.RegisterTableType<GOLD_MINE>((int)ConstDataTables.GOLD_MINE);
		ConstDataReader.Instance.RegisterTableType<MEDICINAL>((int)ConstDataTables.MEDICINAL);
		ConstDataReader.Instance.RegisterTableType<WORKSHOP>((int)ConstDataTables.WORKSHOP);
		ConstDataReader.Instance.RegisterTableType<DEVELOPLAB>((int)ConstDataTables.DEVELOPLAB);
		ConstDataReader.Instance.RegisterTableType<LEADERSKILL_GROUP>((int)ConstDataTables.LEADERSKILL_GROUP);
		// WorldTreeModule.GetTransferRate reads its columns by name; no row class of its own.
		ConstDataReader.Instance.RegisterTableType<DataRow>((int)ConstDataTables.STRENGTHEN_MAIN);
		ConstDataReader.Instance.RegisterTableType<IIIUSTRATIONS>((int)ConstDataTables.IIIUSTRATIONS);
		ConstDataReader.Instance.RegisterTableType<CARD_DATA>((int)ConstDataTables.CARD_DATA);
		ConstDataReader.Instance.RegisterTableType<MOB_DATA>((int)ConstDataTables.MOB_DATA);
		ConstDataReader.Instance.RegisterTableType<ASSEMBLE>((int)ConstDataTables.ASSEMBLE);
		ConstDataReader.Instance.RegisterTableType<COMPOSE_GROUP>((int)ConstDataTables.COMPOSE_GROUP);
		ConstDataReader.Instance.RegisterTableType<ITEM_DATA>((int)ConstDataTables.ITEM_DATA);
		ConstDataReader.Instance.RegisterTableType<AI_COMBAT>((int)ConstDataTables.AI_COMBAT);
		ConstDataReader.Instance.RegisterTableType<AICHANGE>((int)ConstDataTables.AICHANGE);
		ConstDataReader.Instance.RegisterTableType<SKILL_DATA>((int)ConstDataTables.SKILL_DATA);
		ConstDataReader.Instance.RegisterTableType<SKILL_EFFECT_DIRECT>((int)ConstDataTables.SKILL_EFFECT_DIRECT);
		ConstDataReader.Instance.RegisterTableType<SKILL_EFFECT_OVERTIME>((int)ConstDataTables.SKILL_EFFECT_OVERTIME);
		ConstDataReader.Instance.RegisterTableType<SKILL_EFFECT_BUFF>((int)ConstDataTables.SKILL_EFFECT_BUFF);
		ConstDataReader.Instance.RegisterTableType<ABILITY_TRIGGERED>((int)ConstDataTables.ABILITY_TRIGGERED);
		ConstDataReader.Instance.RegisterTableType<PERFORMANCE>((int)ConstDataTables.PERFORMANCE);
		ConstDataReader.Instance.RegisterTableType<ENCHANTMENT>((int)ConstDataTables.ENCHANTMENT);
		ConstDataReader.Instance.RegisterTableType<LEVEL_DATA>((int)ConstDataTables.LEVEL_DATA);
		ConstDataReader.Instance.RegisterTableType<STRENGTHEN_INFO>((int)ConstDataTables.STRENGTHEN_INFO);
		ConstDataReader.Instance.RegisterTableType<CD_TIME>((int)ConstDataTables.CD_TIME);
		ConstDataReader.Instance.RegisterTableType<SCENE>((int)ConstDataTables.SCENE);
		ConstDataReader.Instance.RegisterTableType<MOB_JOYIN>((int)ConstDataTables.MOB_JOYIN);
		ConstDataReader.Instance.RegisterTableType<SUDDEN>((int)ConstDataTables.SUDDEN);
		ConstDataReader.Instance.RegisterTableType<SUDDEN_GIFT>((int)ConstDataTables.SUDDEN_GIFT);
		ConstDataReader.Instance.RegisterTableType<STAGE>((int)ConstDataTables.STAGE);
		ConstDataReader.Instance.RegisterTableType<SCENEARIO>((int)ConstDataTables.SCENEARIO);
		ConstDataReader.Instance.RegisterTableType<AREA>((int)ConstDataTables.AREA);
		ConstDataReader.Instance.RegisterTableType<MAP>((int)ConstDataTables.MAP);
		// DROPITEM is the one id here whose row class name differs from its id name: its rows are
		// read as DropItemTable.
		ConstDataReader.Instance.RegisterTableType<DropItemTable>((int)ConstDataTables.DROPITEM);
		ConstDataReader.Instance.RegisterTableType<SCHEDULE_ACTIVITY>((int)ConstDataTables.SCHEDULE_ACTIVITY);
		ConstDataReader.Instance.RegisterTableType<BONUS_ACTIVITY>((int)ConstDataTables.BONUS_ACTIVITY);
		ConstDataReader.Instance.RegisterTableType<OTHER_SETTING>((int)ConstDataTables.OTHER_SETTING);
		ConstDataReader.Instance.RegisterTableType<ACHIEVEMENT>((int)ConstDataTables.ACHIEVEMENT);
		ConstDataReader.Instance.RegisterTableType<PVP>((int)ConstDataTables.PVP);
		ConstDataReader.Instance.RegisterTableType<PVP_RANK_REWARD>((int)ConstDataTables.PVP_RANK_REWARD);
		ConstDataReader.Instance.RegisterTableType<PVP_SCHEDULE>((int)ConstDataTables.PVP_SCHEDULE);
		ConstDataReader.Instance.RegisterTableType<RANDOMBUFF>((int)ConstDataTables.RANDOMBUFF);
		ConstDataReader.Instance.RegisterTableType<VIP>((int)ConstDataTables.VIP);
		ConstDataReader.Instance.RegisterTableType<HELP>((int)ConstDataTables.HELP);
		ConstDataReader.Instance.RegisterTableType<MAIL>((int)ConstDataTables.MAIL);
		ConstDataReader.Instance.RegisterTableType<SURVIVE_GIFT>((int)ConstDataTables.SURVIVE_GIFT);
		ConstDataReader.Instance.RegisterTableType<DRAMA>((int)ConstDataTables.DRAMA);
		ConstDataReader.Instance.RegisterTableType<TALENT>((int)ConstDataTables.TALENT);
		ConstDataReader.Instance.RegisterTableType<GACHA_LIST>((int)ConstDataTables.GACHA_LIST);
		ConstDataReader.Instance.RegisterTableType<GACHA>((int)ConstDataTables.GACHA);
		ConstDataReader.Instance.RegisterTableType<TEACH>((int)ConstDataTables.TEACH);
		ConstDataReader.Instance.RegisterTableType<TRANSACTION>((int)ConstDataTables.TRANSACTION);
		ConstDataReader.Instance.RegisterTableType<RANK_UP>((int)ConstDataTables.RANK_UP);
		ConstDataReader.Instance.RegisterTableType<LOADING>((int)ConstDataTables.LOADING);
		ConstDataReader.Instance.RegisterTableType<SUPPORT_SKILL>((int)ConstDataTables.SUPPORT_SKILL);
		ConstDataReader.Instance.RegisterTableType<SERVICESHOP>((int)ConstDataTables.SERVICESHOP);
		ConstDataReader.Instance.RegisterTableType<DROP_RECOMMEND>((int)ConstDataTables.DROP_RECOMMEND);
		ConstDataReader.Instance.RegisterTableType<TEXT_FILTER>((int)ConstDataTables.TEXT_FILTER);
		ConstDataReader.Instance.RegisterTableType<DEVELOPLAB_NAME>((int)ConstDataTables.DEVELOPLAB_NAME);
		ConstDataReader.Instance.RegisterTableType<SKILL_TIPS>((int)ConstDataTables.SKILL_TIPS);
		ConstDataReader.Instance.RegisterTableType<CARD_NAME>((int)ConstDataTables.CARD_NAME);
		ConstDataReader.Instance.RegisterTableType<MOB_NAME>((int)ConstDataTables.MOB_NAME);
		ConstDataReader.Instance.RegisterTableType<SCENE_NAME>((int)ConstDataTables.SCENE_NAME);
		ConstDataReader.Instance.RegisterTableType<STAGE_NAME>((int)ConstDataTables.STAGE_NAME);
		ConstDataReader.Instance.RegisterTableType<SCENEARIO_NAME>((int)ConstDataTables.SCENEARIO_NAME);
		ConstDataReader.Instance.RegisterTableType<AREA_NAME>((int)ConstDataTables.AREA_NAME);
		ConstDataReader.Instance.RegisterTableType<MAP_NAME>((int)ConstDataTables.MAP_NAME);
		ConstDataReader.Instance.RegisterTableType<TIP_VARIABLE>((int)ConstDataTables.TIP_VARIABLE);
		ConstDataReader.Instance.RegisterTableType<UI_MESSAGE>((int)ConstDataTables.UI_MESSAGE);
		ConstDataReader.Instance.RegisterTableType<ITEM_NAME>((int)ConstDataTables.ITEM_NAME);
		ConstDataReader.Instance.RegisterTableType<ASSEMBLE_NAME>((int)ConstDataTables.ASSEMBLE_NAME);
		ConstDataReader.Instance.RegisterTableType<DRAMA_TIP>((int)ConstDataTables.DRAMA_TIP);
		ConstDataReader.Instance.RegisterTableType<ACHIEVEMENT_TIP>((int)ConstDataTables.ACHIEVEMENT_TIP);
		ConstDataReader.Instance.RegisterTableType<ERROR_MESSAGE>((int)ConstDataTables.ERROR_MESSAGE);
		ConstDataReader.Instance.RegisterTableType<PVP_TIP>((int)ConstDataTables.PVP_TIP);
		ConstDataReader.Instance.RegisterTableType<RANDOMBUFF_TIP>((int)ConstDataTables.RANDOMBUFF_TIP);
		ConstDataReader.Instance.RegisterTableType<GEM_SHOP>((int)ConstDataTables.GEM_SHOP);
		ConstDataReader.Instance.RegisterTableType<VIP_TIP>((int)ConstDataTables.VIP_TIP);
		ConstDataReader.Instance.RegisterTableType<LOADING_TIP>((int)ConstDataTables.LOADING_TIP);
		ConstDataReader.Instance.RegisterTableType<HELP_GROUP_TIP>((int)ConstDataTables.HELP_GROUP_TIP);
		ConstDataReader.Instance.RegisterTableType<HELP_TIP>((int)ConstDataTables.HELP_TIP);
		ConstDataReader.Instance.RegisterTableType<MAIL_TIP>((int)ConstDataTables.MAIL_TIP);
		ConstDataReader.Instance.RegisterTableType<SCHEDULE_ACTIVITY_NAME>((int)ConstDataTables.SCHEDULE_ACTIVITY_NAME);
		ConstDataReader.Instance.RegisterTableType<TALENT_TIP>((int)ConstDataTables.TALENT_TIP);
		ConstDataReader.Instance.RegisterTableType<TEACH_MESSAGE>((int)ConstDataTables.TEACH_MESSAGE);
		ConstDataReader.Instance.RegisterTableType<GACHA_NAME>((int)ConstDataTables.GACHA_NAME);
		ConstDataReader.Instance.RegisterTableType<STRENGTHEN_NAME>((int)ConstDataTables.STRENGTHEN_NAME);
		// SelectPocketController reads its s_itemInfo by name; no row class of its own.
		ConstDataReader.Instance.RegisterTableType<DataRow>((int)ConstDataTables.POCKET_CONTEXT);
		ConstDataReader.Instance.RegisterTableType<TRANSACTION_NAME>((int)ConstDataTables.TRANSACTION_NAME);
		ConstDataReader.Instance.RegisterTableType<PVP_RANK_REWARD_TIP>((int)ConstDataTables.PVP_RANK_REWARD_TIP);
		ConstDataReader.Instance.RegisterTableType<RANK_UP_TIP>((int)ConstDataTables.RANK_UP_TIP);
		ConstDataReader.Instance.RegisterTableType<TREASURE>((int)ConstDataTables.TREASURE);
	}

	/// <summary>
	/// The manager is cleaned before the 23 module types are registered, so repeating this call
	/// starts again from the cleaned state.
	/// </summary>
	public void RegisterModule() {
		ModuleManager.Instance.Clean();

		ModuleManager.Instance.RegisterMoudle<SaveDataMgr>();
		ModuleManager.Instance.RegisterMoudle<ActivityModule>();
		ModuleManager.Instance.RegisterMoudle<AssistModule>();
		ModuleManager.Instance.RegisterMoudle<BonusModule>();
		ModuleManager.Instance.RegisterMoudle<AchievementModule>();
		ModuleManager.Instance.RegisterMoudle<CardModule>();
		ModuleManager.Instance.RegisterMoudle<BattleItemManager>();
		ModuleManager.Instance.RegisterMoudle<BattleModule>();
		ModuleManager.Instance.RegisterMoudle<GalleryModule>();
		ModuleManager.Instance.RegisterMoudle<ItemModule>();
		ModuleManager.Instance.RegisterMoudle<MailModule>();
		ModuleManager.Instance.RegisterMoudle<PVPModule>();
		ModuleManager.Instance.RegisterMoudle<PartyModule>();
		ModuleManager.Instance.RegisterMoudle<PlayerDataModule>();
		ModuleManager.Instance.RegisterMoudle<SocialModule>();
		ModuleManager.Instance.RegisterMoudle<GachaModule>();
		ModuleManager.Instance.RegisterMoudle<PayStoreModule>();
		ModuleManager.Instance.RegisterMoudle<TerritoryModule>();
		ModuleManager.Instance.RegisterMoudle<WorldModule>();
		ModuleManager.Instance.RegisterMoudle<WorldTreeModule>();
		ModuleManager.Instance.RegisterMoudle<GetItemModule>();
		ModuleManager.Instance.RegisterMoudle<TutorialModule>();
		ModuleManager.Instance.RegisterMoudle<DramaModule>();
	}

	/// <summary>
	/// A single NGUIBlackEffect component, added to the UIManager's game object, serves every
	/// transition registered here. Each of the 15 screens below is registered in both directions
	/// with UIName.None: once from None into the screen and once from the screen back to None.
	/// </summary>
	public void RegisterUITransition() {
		NGUIBlackEffect m_NGUIBlackEffect = Singleton<UIManager>.Instance.gameObject.AddComponent<NGUIBlackEffect>();
		m_NGUIBlackEffect.texturePath = "Texture/BlackImage";
		// Sliced drawing with a border of 3 on each of the four sides (the x, y, z and w of the
		// Vector4) stretches the centre of the texture while the borders keep their size.
		m_NGUIBlackEffect.textureType = UIBasicSprite.Type.Sliced;
		m_NGUIBlackEffect.textureBorder = new Vector4(3f, 3f, 3f, 3f);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.Map, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.Map, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.Main, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.Main, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.SceneList, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.SceneList, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.Territory, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.Territory, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.CardEvolve, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.CardEvolve, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.SurvivalStage, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.SurvivalStage, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.SurvivalRewardList, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.SurvivalRewardList, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.PVP_MainPage, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.PVP_MainPage, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.PVP_RankingList, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.PVP_RankingList, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.PVP_DailyRewardList, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.PVP_DailyRewardList, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.PVP_GradeRewardList, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.PVP_GradeRewardList, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.PVP_RivalList, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.PVP_RivalList, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.PVP_RankRewardList, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.PVP_RankRewardList, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.WorldTree, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.WorldTree, UIName.None, m_NGUIBlackEffect);

		Singleton<UIManager>.Instance.RegisterTransition(UIName.None, UIName.TreasureHunt, m_NGUIBlackEffect);
		Singleton<UIManager>.Instance.RegisterTransition(UIName.TreasureHunt, UIName.None, m_NGUIBlackEffect);
	}

    /// <summary>
    /// Binds each tutorial alias string to the script class that runs it. The aliases are plain
    /// strings, so any lookup must match them exactly, &amp; characters included.
    /// </summary>
    void RegisterTutorial()
    {
        TutorialManager.Instance.RegisterScriptAlias<CreateTutorialScript>("SCRIPT_CREATE_PLAYERID&ROLE");//起始
        TutorialManager.Instance.RegisterScriptAlias<PartyTutorialScript>("SCRIPT_PARTY");//編隊
        TutorialManager.Instance.RegisterScriptAlias<UpgradeTutorialScript>("SCRIPT_ROLE_COMPOSITE");//角進化
        TutorialManager.Instance.RegisterScriptAlias<ItemUpgradeTutorialScript>("SCRIPT_WEAPON_UP");//武器角強化
        TutorialManager.Instance.RegisterScriptAlias<EquipTutorialScript>("SCRIPT_WEAPON_EQUIP");//角裝備
        TutorialManager.Instance.RegisterScriptAlias<AchievementTutorialScript>("SCRIPT_ACHIEVEMENT");//角成就
        TutorialManager.Instance.RegisterScriptAlias<GachaTutorialScript>("SCRIPT_GACHA_ROLE");//抽角
        // Alias and class names need not match: SCRIPT_GACHA_LEADERSKILL is bound to
        // WorldTreeTutorialScript.
        TutorialManager.Instance.RegisterScriptAlias<WorldTreeTutorialScript>("SCRIPT_GACHA_LEADERSKILL");//世界樹龍柱選線
        TutorialManager.Instance.RegisterScriptAlias<LeaderSkillTutorialScript>("SCRIPT_LEADERSKILL");//領袖技
        TutorialManager.Instance.RegisterScriptAlias<FirstBattleTutorialScript>("SCRIPT_BATTLE_LINE");//第一場戰鬥 
        TutorialManager.Instance.RegisterScriptAlias<SecondBattleTutorialScript>("SCRIPT_BATTLE_RECOVERHP");//第二場戰鬥 
        TutorialManager.Instance.RegisterScriptAlias<ThirdBattleTutorialScript>("SCRIPT_SPECIAL_ATK");//第三場戰鬥 
        TutorialManager.Instance.RegisterScriptAlias<FourthBattleTutorialScript>("SCRIPT_TRIALS&BLACKGOD");//第四場戰鬥 
        TutorialManager.Instance.RegisterScriptAlias<FirstTreasureTutorialScript>("SCRIPT_TREASURE_I");//獲得寶物 
        TutorialManager.Instance.RegisterScriptAlias<SecondTreasureTutorialScript>("SCRIPT_TREASURE_II");//使用寶物回復
        TutorialManager.Instance.RegisterScriptAlias<GoldmineTutorialScript>("SCRIPT_GOLD_MINE");//金礦
        TutorialManager.Instance.RegisterScriptAlias<FountainTutorialScript>("SCRIPT_MYSTERY_FOUNTAIN");//神秘泉水
        TutorialManager.Instance.RegisterScriptAlias<WorkShopTutorialScript>("SCRIPT_WORKSHOP");//工作坊
    }
}

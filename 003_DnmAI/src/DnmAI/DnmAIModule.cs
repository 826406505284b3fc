/*
 * Runs one battle scene from setup to result. It reads the scene table and turns party cards, PVP
 * rivals and mobs into creature data, queuing their asset paths; once the scene and assets load,
 * it instantiates models and attaches an AI state machine to each creature. Control flows Start,
 * LoadAwake, LoadStart, PreLoadSkillFx, OnCompletePrefab, the fade, drama and cut-in callbacks,
 * ShowBattleStartFinish, then Update every frame for machines, waves and the win or lose check.
 * m_CreaturePool and m_dicAIMap share signed creature IDs, positive for the player side and
 * negative for enemies. LoadSceneData must fill the born positions before any mob is initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using DivinaMProtocol;
using DivinaMProtocol.Battle;
using DivinaMProtocol.Common;
using JsonFx.Json;
using Galnevia.Common;
using UnityEngine;

namespace DnmAI
{
    /// <summary>
    /// Keeps every creature in two dictionaries keyed by the same signed ID. The code treats
    /// positive IDs as the player side and negative IDs, handed out downward from m_nNewMobID, as
    /// mobs and PVP rivals. Most loops here choose a side by the sign of the key rather than by
    /// type. The sudden-event controller sits in m_dicAIMap under the fixed key 999 and has no
    /// entry in the creature pool.
    /// </summary>
    public class DnmAIModule : Singleton<DnmAIModule>
    {
        //角色池
        public Dictionary<long, DnmAIStateMachine> m_dicAIMap;
        //角色池[版本規劃前為角色池]
        public Dictionary<long, Creature.CCreature> m_CreaturePool;
        //不同的行為工具
        public AICmdFactory m_ActionFactory = null;
        //常數表
        public SCENE m_ConstScene = null;
        //X,Y位置索引
        public Dictionary<long, Vector3> m_mapInitXY;
        //玩家角色數
        public int m_PlayerNum = 0;
        //敵方角色數
        public int m_EnemyNum = 0;
        //玩家死亡數
        public int m_nDeadPlayer = 0;
        //敵方死亡數
        public int m_nDeadEnemy = 0;
        //倒數結束後遊戲結束    
        public CCountDownTimer m_EndGameTimer;
        //各種data
        public DataRow m_SceneDataRow = null;
        //開始計算遊戲時間
        public NcTimerTool m_RunGameTimer = null;
        //遊戲經過時間
        public float m_fRunGameSec = 0f;
        //上一次檢查的遊戲秒數
        public float m_fLastFrameSec;
        //模型基本縮放
        public float m_fModelBaseScale;
        //集中攻擊時的加速值
        public int m_nAddSpeed;
        //进入战圈的陆战队伍数
        public int m_nCurMobJoin = 0;
        //所有陆战队伍数
        public int m_nAllJoin = 0;
        /// <summary>
        /// Stays eUnknow while the fight runs. CheckFightResult sets eWin or eLose, or leaves it
        /// eUnknow when the boss fled or another stage follows. Once it is no longer eUnknow,
        /// Update stops ticking machines whose key is zero or negative. DoReliveActor puts it back
        /// to eUnknow.
        /// </summary>
        public FightResult m_nFightResult = FightResult.eUnknow;
        //等待BossCutIn
        public bool m_bWaitBossCutIn = false;
        //Boss逃跑表現
        public bool m_bBossEsc = false;
        //暫停表現類型
        public UInt64 m_n64PauseType = 0;
        //開始讀取場景
        public bool m_bLoadStart = false;
        /// <summary>
        /// Filled by LoadSceneData with the scene's six n_MOB_BORN values in slot order.
        /// LoadBossData treats a slot whose value is zero or less as a free inside position and
        /// turns slot index i into born number i + 1.
        /// </summary>
        protected List<int> m_ListBornInside = null;
        /// <summary>
        /// Born numbers 7 to 12, the outside positions. SetBornArea gives a mob born here JoinType
        /// 2 and a walk-in wait taken from its MOB_JOYIN row or from the scene's n_MOVE_TIME.
        /// LoadAwake uses this list for the hidden first wave and LoadMobJoinData for join type 2
        /// waves.
        /// </summary>
        protected List<int> m_ListBornOutside = null;
        /// <summary>
        /// Born numbers 13 to 18 for jumping waves. LoadMobJoinData shuffles this list in place
        /// before each join type 1 wave, so the order set here changes from wave to wave.
        /// SetBornArea gives these mobs JoinType 1 and a wait of at least one second.
        /// </summary>
        protected List<int> m_ListBornJump = null;
        /// <summary>
        /// Four player start positions on the negative X side. Each model placed on one faces the
        /// point (0, 0, -18). Index 0 is the slot that AdjustBorn and ResetStartPos fill with the
        /// leader role first. The list length also limits both methods to four members.
        /// </summary>
        protected List<Vector3> m_ListActorBorn = null;
        /// <summary>
        /// Party member slots including the friend, set by AdjustBorn. GetCardSlot falls back to
        /// this list when no list is passed, so AdjustBorn must assign it before GetCardSlot is
        /// called without one.
        /// </summary>
        protected List<CardSlot> m_GetMemList = null;
        /// <summary>
        /// Mirror of m_ListActorBorn on the positive X side, used by LoadPVPRivalParty to place up
        /// to four rivals.
        /// </summary>
        protected List<Vector3> m_ListPVPRivalBorn = null;
        //初始化過的角色
        [NonSerialized]
        [HideInInspector]
        public List<Creature.CCreature> m_ListInitCre;
        /// <summary>
        /// Maps every mob ID that InitMob finishes to the mob's full table ID. Dictionary.Add
        /// throws on a repeated key, so each mob ID may complete InitMob only once. After the last
        /// wave batch, Update removes one entry per frame whose creature has left m_CreaturePool,
        /// lowering m_EnemyNum each time.
        /// </summary>
        [HideInInspector]
        public Dictionary<long, int> m_ListDebugMobID = null;
        /// <summary>
        /// One CJoinCreature per mob ID, created by InitMob with m_bCreate false. A later InitMob
        /// that reaches this point with the same ID keeps the first entry.
        /// </summary>
        public Dictionary<long, CJoinCreature> m_dicJoinMob;
        /// <summary>
        /// Last mob ID handed out. The field is static, so LoadAwake resets it to 0.
        /// LoadMobDefault, the boss, CreateMobByBornArea, LoadMobSudden and LoadAssistBoss each
        /// step one below it; CallMob and CloneModel first jump 10000 below it. Example: six field
        /// mobs take -1 to -6 and the boss then takes -7.
        /// </summary>
        public static long m_nNewMobID = 0;
        /// <summary>
        /// Last clone ID on the player side. CloneModel starts 1000 above it and counts up, so from
        /// 0 the first two clones get 1001 and 1002.
        /// </summary>
        public static long m_nNewActorID = 0;
        /// <summary>
        /// True from the moment Update asks BattleSceneLoader to add the next wave until
        /// OnAddMobInScene runs. While it is set, Update still ticks machines but skips the wave,
        /// result and end-timer steps.
        /// </summary>
        protected bool m_bLoading;
        /// <summary>
        /// Created by MakeSuddenEventCtrller only when sudden data 3 exists and the MM012 prefab is
        /// pooled. It is stored in m_dicAIMap under key 999, so Update and NotifyMachine reach it
        /// like any creature machine, even after the fight is decided.
        /// </summary>
        public SuddenEventCtrller m_EventCtrller;
        /// <summary>
        /// Set from LoadMobSudden in LoadAwake. When true, CheckSuddenEvent asks the player about
        /// the boss before the battle starts instead of going straight to the cut-in step.
        /// </summary>
        protected bool m_bAskEvent;
        /// <summary>
        /// Set only after the server accepts the sudden event. Update then watches the run time to
        /// apply m_EventSkill, and ShowBattleResult reports the event as taken when this is set but
        /// the buff was not applied.
        /// </summary>
        protected bool m_bReceiveEvent;
        /// <summary>
        /// Set when Update gives m_EventSkill to the party, so the speed-up buff is applied once
        /// per battle.
        /// </summary>
        protected bool m_bEventBuff;
        /// <summary>
        /// Skill read from the n_VALUE_2 column of sudden data 2 in LoadAwake and given to the
        /// party by DoActorAddBuff.
        /// </summary>
        protected SKILL_DATA m_EventSkill;
        public GameObject PanelGodGift;
        public GameObject SpriteWin;
        /// <summary>
        /// Guards the end branch of Update. Once the end timer has finished, the win, lose or leave
        /// action runs once and this flag is set. OnBattleDramaFinished, OnBattleDramaError and
        /// DoReliveActor clear it again.
        /// </summary>
        public bool m_bDoFinal;
        /// <summary>
        /// Set at the end of a won fight from SaveDataMgr.HaveGodGift. SendSwitchSceneEvet consumes
        /// it once when a boss cut-in took place, returning without switching scenes on that call.
        /// </summary>
        public bool m_bHaveGodGift;
        public bool m_bGetGift;
        public BlurEffect m_BlurEffect;
        public UICamera m_UICamera;
        public Camera m_3DCamera;
        public Camera m_PadCamera;
        public Vector2 m_ScreenPos;
        /// <summary>
        /// Loader shared through a static field. Init creates it with its cache turned off, and
        /// OnClear drops it. AssetLoadPrefab and OnCompletePrefab return early while it is null.
        /// </summary>
        public static MultiLoader m_PrefabLoader;
        /// <summary>
        /// Set in OnCompletePrefab when the loader reports that every queued path is done.
        /// </summary>
        protected bool m_bPreLoadEnd;
        /// <summary>
        /// Skill full IDs whose performance assets PreLoadSkillFx queues in addition to the cached
        /// skills of every initialized creature. LoadAwake adds two fixed entries outside PVP.
        /// </summary>
        public List<int> m_ListPreCacheSkID;
        /// <summary>
        /// Every asset path to load before models are built. LoadAwake, InitActor, InitPVPRival,
        /// InitMob outside wave batches and PreLoadSkillFx append to it, mostly without checking
        /// for duplicates. AssetLoadPrefab feeds it to the loader, and OnCompletePrefab empties it.
        /// </summary>
        public List<string> m_ListPrefabPath;
        /// <summary>
        /// When above zero, PreLoadSkillFx skips the skill assets of mobs that do not join at
        /// start, that is creatures with a negative ID and JoinGame false.
        /// </summary>
        public static int ms_nSkipSkillRes;
        private bool m_bDramaShow;
        /// <summary>
        /// Set true in LoadAwake and read through UseServerData.
        /// </summary>
        private bool m_bUseServerData;
        public UILabel m_LabelLog;
        public Vector3 m_PreFixPos;
        public Vector3 m_AftFixPos;
        /// <summary>
        /// All asset paths queued for party actors by InitActor. OnClearBatch passes this list to
        /// BatchLoader.ClearPrefab when it clears a spent wave batch.
        /// </summary>
        private List<string> partyAssets;

        /// <summary>
        /// Creates the pools, timers, loader and born lists. LoadAwake calls it once before any
        /// creature is built. A second call would replace every pool with an empty one and lose the
        /// creatures already registered. The end-game timer is set to two seconds and calls
        /// NotifyOnGameOver when it runs out.
        /// </summary>
        public void Init()
        {
            m_CreaturePool = new Dictionary<long, Creature.CCreature>();
            m_dicAIMap = new Dictionary<long, DnmAIStateMachine>();
            m_mapInitXY = new Dictionary<long, Vector3>();
            m_dicJoinMob = new Dictionary<long, CJoinCreature>();
            m_ListInitCre = new List<Creature.CCreature>();
            // The end timer stays stopped until CheckFightResult decides the fight.
            // CheckFightResult also returns early once the timer runs, which keeps the result from
            // being decided twice.
            m_EndGameTimer = new CCountDownTimer(2f);
            m_EndGameTimer.OnTimeEnd = new CCountDownTimer.CallTimeEnd(NotifyOnGameOver);
            m_EndGameTimer.IsStop = true;
            m_RunGameTimer = new NcTimerTool();
            m_PrefabLoader = new MultiLoader();
            m_PrefabLoader.UseLoaderCache = false;

            // DnmFightModule must be ready before models are made: MakeActorModel reads its
            // m_nInGameActorMax and CloneModel reads its m_nCloneActionAI.
            Singleton<DnmFightModule>.Instance.Init();

            // The inside list starts empty here and is filled by LoadSceneData with the scene's
            // six born values.
            m_ListBornInside = new List<int>();
            m_ListBornOutside = new List<int>();
            m_ListBornOutside.Add(7);
            m_ListBornOutside.Add(8);
            m_ListBornOutside.Add(9);
            m_ListBornOutside.Add(10);
            m_ListBornOutside.Add(11);
            m_ListBornOutside.Add(12);
            m_ListBornJump = new List<int>();
            m_ListBornJump.Add(16);
            m_ListBornJump.Add(17);
            m_ListBornJump.Add(18);
            m_ListBornJump.Add(13);
            m_ListBornJump.Add(14);
            m_ListBornJump.Add(15);
            m_ListActorBorn = new List<Vector3>();
            // Slot 0 takes the lead member in AdjustBorn; slots 1 to 3 take the rest in role
            // order. ResetStartPos uses the same four positions when the line-up is rebuilt.
            m_ListActorBorn.Add(new Vector3(-14f, 0f, 5f));
            m_ListActorBorn.Add(new Vector3(-24f, 0f, 10f));
            m_ListActorBorn.Add(new Vector3(-23f, 0f, 22f));
            m_ListActorBorn.Add(new Vector3(-23f, 0f, -8f));

            m_ListPVPRivalBorn = new List<Vector3>();
            m_ListPVPRivalBorn.Add(new Vector3(14f, 0f, 5f));
            m_ListPVPRivalBorn.Add(new Vector3(24f, 0f, 10f));
            m_ListPVPRivalBorn.Add(new Vector3(23f, 0f, 22f));
            m_ListPVPRivalBorn.Add(new Vector3(23f, 0f, -8f));

            //特效、模型預載                        
            m_ListPreCacheSkID = new List<int>();
            m_ListPrefabPath = new List<string>();
            // MakeAutoCmd, which InitActor and InitPVPRival call, returns null while this factory
            // is null, so it is created and initialized before any creature is built.
            m_ActionFactory = new AICmdFactory();

            partyAssets = new List<string>();

            m_ActionFactory.Init();
            m_ListDebugMobID = new Dictionary<long, int>();
        }

        /// <summary>
        /// Static teardown for the battle. It drops the shared loader and clears static state in
        /// the state machine, end state, jump-join state, event controller and drop box classes.
        /// The instance dictionaries are not touched here; Init recreates them for the next battle.
        /// </summary>
        public static void OnClear()
        {
            if (m_PrefabLoader != null)
            {
                m_PrefabLoader = null;
            }
            SuddenEventCtrller.OnClear();
            DnmAIStateMachine.OnClear();
            AIStateEnd.OnClear();
            AIStateStartJumpJoin.OnClear();
            DropBox.OnClear();
        }
        
        /// <summary>
        /// Scene full ID for this battle. LoadAwake replaces this value with
        /// SaveDataMgr.CurrentSceneID, and then with BattleSceneLoader.m_sCheatCodeSceneID when
        /// that is positive.
        /// </summary>
        public static int ms_SelectFullID = 700002;

        /// <summary>
        /// Number of waves per BatchLoader. InitMob files team t under batch t / ms_nConstBatch,
        /// and Update starts loading a batch when the next wave number is a multiple of it. With 2,
        /// team 1 goes to batch 0, teams 2 and 3 to batch 1, and teams 4 and 5 to batch 2.
        /// </summary>
        [HideInInspector]
        public static int ms_nConstBatch = 2;
        
        public bool UseServerData
        {
            get { return m_bUseServerData; }
        }

        /// <summary>
        /// Enemies counted so far minus those dead: with 8 created and 5 dead it is 3. TimeToWin
        /// acts only when this is zero or less.
        /// </summary>
        public int AliveMobNum
        {
            get { return (m_EnemyNum - m_nDeadEnemy); }
        }

        // Use this for initialization
        void Awake()
        {
            // Update returns at once while this is false. OnDarkFadeOK sets it after the scene has
            // faded in.
            m_bLoadStart = false;

            Debug.Log("!!!!!!!!  Awake()  !!!!!!!!!");
        }

        /// <summary>
        /// Unity's Start runs the whole setup through LoadAwake.
        /// </summary>
        private void Start()
        {
            Debug.Log("!!!!!!!!  Start()  !!!!!!!!!");
            LoadAwake();
        }

        /// <summary>
        /// Builds all battle data before any model exists: scene row, party actors, boss, field
        /// mobs and waves, each queuing its asset paths. It then starts the scene load in
        /// LoadStart. The PVP branch builds the rival party instead of mobs and returns early.
        /// Counters are reset here because fields such as m_nNewMobID are static and would
        /// otherwise keep the last battle's values.
        /// </summary>
        protected void LoadAwake()
        {
            ModuleBase<SaveDataMgr>.Instance.SwitchScene = false;
            Actor3DUpgradeInfo.isLegacy = true;
     
            // Time scale is set to normal speed here; SetPauseType, OpenDrama and the fast-forward
            // handling change it elsewhere.
            Time.timeScale = 1f;
            m_fModelBaseScale = 1f;
            
            // The object pool must exist before Init runs and before OnGetAssetToken stores loaded
            // assets in it.
            Singleton<ObjectPoolManager>.Instance.Init();
            Init();

            // Fixed assets that every battle queues. They share m_ListPrefabPath with the
            // per-creature paths and are loaded together once PreLoadSkillFx starts the loader.
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Actor/","MS001"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Actor/", "MM040"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Actor/", "PM007"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("ActorTexture/", "PM007/PM007_0"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "FX_JOYIN_SMOKE"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/","FX_JOYIN_START"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "FX_BOSS_RUN_1"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "FX_BOSS_EVOLUTION"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "FX_OPEN_GIFT"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "FX_DIE"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "FX_Bstow"));

            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "S_P_B_47"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "S_P_B_48"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "S_P_B_49"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "S_P_B_50"));

            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "U_FIGHT_FX_05"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "U_FIGHT_FX_06"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "U_FIGHT_FX_07"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", "U_FIGHT_FX_08"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("FX/", "U_MAIN_031_FX_01"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("FX/", "U_MAIN_031_FX_02"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("FX/", "FX_MOBHPDOWN"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Sound/", "Broken_glass"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Sound/", "Broken_glass_poa"));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Sound/", "S_H_BATTLE_CLAIM"));
        
            //開始讀取場景
            ms_SelectFullID = ModuleBase<SaveDataMgr>.Instance.CurrentSceneID;

            // A positive cheat scene ID overrides the saved scene. Further down it also discards
            // the saved boss and makes field mobs random.
            if (BattleSceneLoader.m_sCheatCodeSceneID > 0)
            {
                ms_SelectFullID = BattleSceneLoader.m_sCheatCodeSceneID;
            }

            // LoadSceneData sets m_ConstScene and the born position map that InitMob and the
            // supporter placement read. A failure here is only logged.
            bool bLoadScene = LoadSceneData(ms_SelectFullID);

            if (!bLoadScene)
            {
                Debug.Log("!!!!!!!!  Load Scene Fail  !!!!!!!!!");
            }

            // For the two scene IDs tested here, the on-screen log label is turned on.
            if (ms_SelectFullID == 799999 || ms_SelectFullID == 799998)
            {
                NGUITools.SetActive(m_LabelLog.gameObject, true);
                m_LabelLog.text = "Log訊息";
            }

            ModuleBase<SaveDataMgr>.Instance.EnterBattleScene();

            // Counters and ID sources restart for this battle. m_nNewMobID and m_nNewActorID are
            // static, so without this they would carry values over from the previous scene.
            m_PlayerNum = 0;
            m_EnemyNum = 0;
            m_nDeadPlayer = 0;
            m_nDeadEnemy = 0;
            m_nCurMobJoin = 0;
            m_nNewMobID = 0;
            m_nNewActorID = 0;
            m_nFightResult = FightResult.eUnknow;
            m_bWaitBossCutIn = false;
            m_bDoFinal = false;
            m_bHaveGodGift = false;
            m_bGetGift = false;

            m_n64PauseType = 0;
            m_bAskEvent = false;
            m_bReceiveEvent = false;
            m_bEventBuff = false;

            m_bLoading = false;
            m_bPreLoadEnd = false;

            // Resets the static buff sequence counter in CBuffModule for the new battle.
            CBuffModule.m_BuffSeqID = 0;

            m_bUseServerData = true;

            // Party actors are built first, so m_ListInitCre holds them before any mob;
            // MakeActorModel uses their list index for the UI slot positions. AdjustBorn places up
            // to four members. Outside PVP the supporter is built with index 5 at born 50 and
            // JoinGame false, so it stays out of the creature pool until ResetStartPos brings it
            // in.
            PartyItem PartyData = ModuleBase<BattleModule>.Instance.GetParty();
            if (PartyData != null && PartyData.MemberList.Count > 0)
            {
                AdjustBorn();
                if (ModuleBase<BattleModule>.Instance.GetBattleType() != BattleType.PVP)
                {
                    if (PartyData.Supporter != null)
                    {
                        int nSupporterBorn = 50;
                        Vector3 vInitPos = Vector3.zero;
                        if (m_mapInitXY.ContainsKey(nSupporterBorn))
                        {
                            vInitPos = m_mapInitXY[nSupporterBorn];
                        }
                        else
                        {
                            // Same coordinates as born 50 in LoadSceneData, used only if that
                            // entry is absent from the map.
                            vInitPos = new Vector3(-50f, 0f, -5f);
                        }                        
                        InitActor(5, PartyData.Supporter, vInitPos, false);
                    }
                    else
                    {
                    }
                }
                else
                {
                }
            }
            else
            {
            }

            //對戰對手隊伍
            if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.PVP)
            {
                // PVP skips the field mobs, boss, waves, sudden events and the fixed skill
                // pre-cache. The rivals are built, the event panel is hidden, and scene loading
                // starts at once.
                Debug.Log("===== PVP =====");
                GameObject objPvPPanelEvent = GameObject.Find("Panel - Event");
                if (objPvPPanelEvent != null)
                {
                    NGUITools.SetActive(objPvPPanelEvent, false);
                }
                LoadPVPRivalParty();

                LoadStart();
                return;
            }

            //主要流程觸發順著以下流程進行
            LoadMobDefault();

            // With a cheat scene the saved boss is dropped, so the scene's own boss is used.
            if (BattleSceneLoader.m_sCheatCodeSceneID > 0)
            {
                ModuleBase<SaveDataMgr>.Instance.m_Boss = null;
            }

            // A boss saved from an earlier stage decides the born area and boss ID. Otherwise, an
            // assist battle sets the assist boss ID, entry type 2 and n_VALUE 10, the same values
            // LoadAssistBoss writes.
            if (ModuleBase<SaveDataMgr>.Instance.m_Boss != null)
            {
                m_ConstScene.n_MOB_BORN_NUM = ModuleBase<SaveDataMgr>.Instance.m_Boss.m_nBornArea;
                m_ConstScene.n_BOSS_ID = ModuleBase<SaveDataMgr>.Instance.m_Boss.FullID;
            }
            else if (ModuleBase<SaveDataMgr>.Instance.m_AssistInfo != null)
            {
                m_ConstScene.n_BOSS_ID = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_nBossID;
                m_ConstScene.n_BOSS_IN_TYPE = 2;
                m_ConstScene.n_VALUE = 10;
            }

            // nBornNum is the scene's or the saved boss's born area. The boss ID comes from
            // SaveDataMgr.GetBossID when that is positive, else from the scene row.
            int nBornNum = m_ConstScene.n_MOB_BORN_NUM;
            int nBossID = ModuleBase<SaveDataMgr>.Instance.GetBossID() > 0 ? ModuleBase<SaveDataMgr>.Instance.GetBossID() : m_ConstScene.n_BOSS_ID;
            // The boss takes the first ID after the field mobs; its machine exists only once
            // the models are built.
            m_nNewMobID--;
            // InitMob only builds data and queues assets. The decremented ID stays taken even if
            // InitMob fails. bBossInit is false for a non-positive boss ID, a missing mob row or
            // an unknown born number, and that lets LoadMobSudden try a sudden boss below.
            bool bBossInit = InitMob(m_nNewMobID, nBossID, true, 0, nBornNum, null);

            // Same grade push as in OnCompletePrefab. Here it runs only if a boss machine is
            // already registered under this ID.
            DnmMachineBoss Boss = GetAIMachine(m_nNewMobID) as DnmMachineBoss;
            if (Boss != null && Boss.m_BossData != null && 
                Boss.m_BossData.m_PreAvatar != null && Boss.m_BossData.m_PreAvatar.m_nGrade > 0)
            {
                Boss.m_Behaviour.m_Behaviour.SendMessage("SetActorGrade", 
                    Boss.m_BossData.m_PreAvatar.m_nGrade, SendMessageOptions.DontRequireReceiver);
            }

            // Builds a join list from the scene's up to three mob IDs, each as one mob of join
            // type 2 with the scene move time. For the hidden first wave, CreateMobByBornArea
            // takes only the first entry's row and gets the mob IDs from SaveDataMgr.GetNextMobID
            // instead.
            List<MOB_JOYIN> ListMobJoin = new List<MOB_JOYIN>();
            if (m_ConstScene.n_MOB_ID_1 > 0)
            {
                MOB_JOYIN MobJoin = new MOB_JOYIN();
                MobJoin.n_MOB_ID = m_ConstScene.n_MOB_ID_1;
                MobJoin.n_MOB_NUM = 1;
                MobJoin.n_JOYIN_TYPE = 2;
                MobJoin.n_MOVE_TIME = m_ConstScene.n_MOVE_TIME;
                ListMobJoin.Add(MobJoin);
            }

            if (m_ConstScene.n_MOB_ID_2 > 0)
            {
                MOB_JOYIN MobJoin = new MOB_JOYIN();
                MobJoin.n_MOB_ID = m_ConstScene.n_MOB_ID_2;
                MobJoin.n_MOB_NUM = 1;
                MobJoin.n_JOYIN_TYPE = 2;
                MobJoin.n_MOVE_TIME = m_ConstScene.n_MOVE_TIME;
                ListMobJoin.Add(MobJoin);
            }
            if (m_ConstScene.n_MOB_ID_3 > 0)
            {
                MOB_JOYIN MobJoin = new MOB_JOYIN();
                MobJoin.n_MOB_ID = m_ConstScene.n_MOB_ID_3;
                MobJoin.n_MOB_NUM = 1;
                MobJoin.n_JOYIN_TYPE = 2;
                MobJoin.n_MOVE_TIME = m_ConstScene.n_MOVE_TIME;
                ListMobJoin.Add(MobJoin);
            }

            // The hidden first wave is counted as team 1 in advance. With n_MOB_HIDE_NUM zero or
            // less, or if creation fails, m_nAllJoin goes back to 0, and -1 in n_MOB_HIDE_NUM
            // records the failure. LoadMobJoinData numbers further waves from m_nAllJoin + 1, so
            // without a hidden wave they start at team 1.
            m_nAllJoin = 1;
            int nMOB_NUM = m_ConstScene.n_MOB_HIDE_NUM;
            // The hidden wave is created joined (bJoin true) on the outside born list. RegisterAI
            // later takes team 1 mobs with a walk-in wait out of play until they enter.
            bool bCreate = CreateMobByBornArea(m_nNewMobID, nMOB_NUM, ListMobJoin, m_ListBornOutside, m_nAllJoin, true);
            if (nMOB_NUM <= 0)
            {
                m_nAllJoin = 0;
                m_ConstScene.n_MOB_HIDE_NUM = 0;
            }
            else if (bCreate == false)
            {
                m_nAllJoin = 0;
                m_ConstScene.n_MOB_HIDE_NUM = -1;
                Debug.Log("Error------預定為第一批波次怪 CreateMobByBornArea = false");
            }

            // Times LoadMobJoinData, which builds every later wave's data up front, and logs the
            // seconds taken.
            float fLoadSec = Time.realtimeSinceStartup;
            LoadMobJoinData(); //完成本場的所有敵人載入
            fLoadSec = Time.realtimeSinceStartup - fLoadSec;
            Debug.Log(string.Format("fLoadSec = {0}", fLoadSec));
            // A sudden boss is tried only when no scene boss was made and this is not an assist
            // battle. m_bAskEvent then drives the popup in CheckSuddenEvent.
            if (bBossInit == false && ModuleBase<SaveDataMgr>.Instance.m_AssistInfo == null)
            {
                m_bAskEvent = LoadMobSudden();
            }

            // In sudden data 2, n_VALUE_1 is the second after which Update gives the party
            // m_EventSkill, n_VALUE_2 is that skill, and n_VALUE_3 goes to SaveDataMgr as bonus
            // money.
            SUDDEN EventSpeedUpData = ModuleBase<SaveDataMgr>.Instance.GetSuddenData(2);
            if (EventSpeedUpData != null) 
            {
                int nAddSec = EventSpeedUpData.n_VALUE_1;
                int nAddSkillID = EventSpeedUpData.n_VALUE_2;
                m_EventSkill = LoadSkillData(nAddSkillID);
                ModuleBase<SaveDataMgr>.Instance.SetTimeEventBonusMoney(EventSpeedUpData.n_VALUE_3);
            }

            // Sudden data 3 needs the MM012 model and its texture, which MakeSuddenEventCtrller
            // instantiates after loading.
            SUDDEN EventCombo = ModuleBase<SaveDataMgr>.Instance.GetSuddenData(3);
            if (EventCombo != null)
            {
                /////////////////連擊事件/////////////////
                m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Actor/", "MM012"));
                m_ListPrefabPath.Add(AssetHelper.GetAssetRes("ActorTexture/", "MM012/MM012_0"));
            }
            //設置活動事件。
            GameObject objPanelEvent = GameObject.Find("Panel - Event");
            // The event panel is handed to SuddenEventCtrller through a static field and hidden
            // until it is used.
            if (objPanelEvent != null)
            {
                SuddenEventCtrller.m_PanelEventObj = objPanelEvent;
                NGUITools.SetActive(objPanelEvent, false);
            }

            //★★★★★★★★★★★★★★★★★★★★★★特效寫死★★★★★★★★★★★★★★★★★★★★★★★★
            int nBaseRain = 300000;
            // Pre-caches one skill built from battle item skill 0: its half ID is added to 300000,
            // so a half ID of 12 gives 300012. The next entry, 399999, is added as it stands.
            int nRain = nBaseRain + ConstDataUtil.FullToHalf(ModuleBase<BattleItemManager>.Instance.GetSkillID(0));
            m_ListPreCacheSkID.Add(nRain);

            m_ListPreCacheSkID.Add(399999);
            //★★★★★★★★★★★★★★★★★★★★★★特效寫死★★★★★★★★★★★★★★★★★★★★★★★★

            LoadStart();
        }

        /// <summary>
        /// Starts the scene load under the scene's model name. BattleSceneLoader calls
        /// PreLoadSkillFx when done, and that starts asset loading. The blur effect and UI camera
        /// found among the parent objects are switched later by ShowBattleResult.
        /// </summary>
        protected void LoadStart()
        {
            Debug.Log("StartLoadScene................");

            BattleSceneLoader.SceneName = m_ConstScene.s_MODLE_ID;
            Singleton<BattleSceneLoader>.Instance.StartLoadScene(PreLoadSkillFx);

            m_BlurEffect = NGUITools.FindInParents<BlurEffect>(gameObject);
            m_UICamera = NGUITools.FindInParents<UICamera>(gameObject);
            Debug.Log("StartLoadScene End................");
        }

        /// <summary>
        /// Plays each scene effect from the pool under this object. The prefabs come from the
        /// SceneFX paths that PreLoadSkillFx queued, and names not found in the pool are skipped.
        /// OnLoadSceneOK calls this after the models exist.
        /// </summary>
        public virtual void CreateSceneFx()
        {

            int nCnt = 0;
            if (BattleSceneLoader.ListSceneFx != null)
            {
                nCnt = BattleSceneLoader.ListSceneFx.Count;
            }

            for (int i = 0; i < nCnt; i++)
            {
                string sFxName = BattleSceneLoader.ListSceneFx[i];
                GameObject objFx = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(sFxName);
                if (objFx == null)
                {
                    continue;
                }

                FxPlayer.ShowFX(objFx, gameObject, 1f, false);
            }
        }

        /// <summary>
        /// Runs when the loader finishes every queued path. It unsubscribes its handlers first, so
        /// the next AssetLoadPrefab call subscribes them only once. It then builds actor models
        /// before mob models, the battle UI and the event controller, and starts the fade through
        /// OnLoadSceneOK.
        /// </summary>
        protected void OnCompletePrefab()
        {
            Debug.Log("OnCompletePrefab");

            if (m_PrefabLoader == null)
            {
                return;
            }
            m_PrefabLoader.OnComplete -= OnCompletePrefab;
            m_PrefabLoader.OnError -= OnErrorPrefab;
            m_PrefabLoader.OnItemComplete -= OnGetAssetToken;
            // Emptying the list here keeps a later load from queuing these paths again.
            m_ListPrefabPath.Clear();

            m_bPreLoadEnd = true;

            MakeActorModel(); //建立模型 
            MakeMobModel();

            // The saved avatar grade is sent to the boss behaviour now that its machine exists.
            // DontRequireReceiver makes SendMessage silent when no component handles
            // SetActorGrade.
            Creature.CCreature BossCre = GetBoss();
            DnmMachineBoss BossAI = BossCre != null ? GetAIMachine(BossCre.ID) as DnmMachineBoss : null;
            if (BossAI != null && BossAI.m_BossData != null &&
                BossAI.m_BossData.m_PreAvatar != null && BossAI.m_BossData.m_PreAvatar.m_nGrade > 0)
            {
                BossAI.m_Behaviour.m_Behaviour.SendMessage("SetActorGrade",
                    BossAI.m_BossData.m_PreAvatar.m_nGrade, SendMessageOptions.DontRequireReceiver);
            }

            ModuleBase<BattleModule>.Instance.LoadBattleUIFx();
            Singleton<BattleUIController>.Instance.LoadBattleItem();

            Singleton<BattleUIController>.Instance.UpdateTopUI();

            MakeSuddenEventCtrller();

            //戰鬥暗場，戰鬥UI載入。
            NotifyMachine(7, 0, 0, 0f);

            // Starts the dark-background fade; OnDarkFadeOK continues the flow when the fade ends.
            OnLoadSceneOK();

            //背景音樂開始撥放。
            DNMTools.PlayBGM(m_ConstScene.s_MUSIC);

            // m_PlayerNum counts the actors whose model MakeActorModel built. Zero means no party
            // member could be made, and a message box with one button and no callback is shown.
            if (m_PlayerNum <= 0)
            {
                string strMessage = "PARTY DATA ERROR!";
                ButtonParam[] buttons = new ButtonParam[] {
					new ButtonParam {
						buttonText = ConstDataUtil.GetUIText(285),
						buttonCallback = null
						}
				};
                Singleton<UIManager>.Instance.Popup(UIName.CheckBox,
                new MessageBoxShower(strMessage, buttons));
            }

            // With role mask 15 only non-mob creatures whose role shares a bit with 15 are
            // touched. Their colliders stay off until StartMachine turns them back on.
            EnableCollider(false, 15);
        }
        //Funcation：將角色池的成員實體化
        protected virtual void MakeActorModel()
        {
            // Instantiates each party creature in m_ListInitCre (positive IDs only) and counts it
            // in m_PlayerNum. Creatures loaded dead are counted in m_nDeadPlayer, hidden and taken
            // out of play. If anyone is dead and the living fit the in-game maximum, the supporter
            // is activated and every living actor is moved to a start slot.
            List<long> ListCloneSelected = new List<long>();
            for (int i = 0; i < m_ListInitCre.Count; i++)
            {
                Creature.CCreature TempCre = m_ListInitCre[i];
                if (TempCre == null)
                {
                    continue;
                }
                if (TempCre.ID <= 0)
                {
                    continue;
                }
                // Index 0 is passed. CreateActor places the model whenever bAddInScene is true, so
                // creatures not in the pool, such as the supporter, get models too.
                bool bCreate = CreateActor(0, TempCre, TempCre.JoinGame, true);
                if (bCreate == true)
                {
                    m_PlayerNum++;
                    if (TempCre.IsDead())
                    {
                        DnmAIStateMachine ActAI = GetAIMachine(TempCre.ID);
                        if (ActAI != null && ActAI.MyCreature != null)
                        {
                            m_nDeadPlayer++;
                            TempCre.JoinGame = false;
                            NGUITools.SetActive(ActAI.m_ActorObj, false);
                            ListCloneSelected.Add(TempCre.ID);
                        }
                    }
                    // UI slots are spaced by list position: entry 0 sits at x 123 and entry 2 at
                    // 123 + 2 * 215 = 553.
                    float fX = 123f + i * 215f;
                    Singleton<BattleUIController>.Instance.AddActorUIObj(TempCre.ID, new Vector3(fX, 81.6f, 0), TempCre.JoinGame);
                    ActorUIObj ActUI = Singleton<BattleUIController>.Instance.GetActorUIObj(TempCre.ID);
                    // SP points saved from the previous stage are restored into the actor's UI.
                    if (ActUI != null)
                    {
                        ActorSaveData SaveData = ModuleBase<SaveDataMgr>.Instance.GetActorSaveData(TempCre.ID);
                        if (ActUI.m_SpSkillData != null && SaveData != null)
                        {
                            ActUI.m_SpSkillData.m_nCurSPPoints = SaveData.m_nSpPoints;
                            ActUI.m_SpSkillData.UpdateUIState();
                        }
                    }
                }
            }

            bool bAnyOneDead = false;
            // GetStartActorList collects at most four living actors and reports whether any party
            // creature is dead. Only in that case is the supporter considered; the two empty
            // branches leave the line-up unchanged.
            List<CStartPos> ListStartPos = GetStartActorList(out bAnyOneDead);
            if (bAnyOneDead)
            {
                if (ListStartPos == null)
                {
                }
                else if (ListStartPos.Count > Singleton<DnmFightModule>.Instance.m_nInGameActorMax)
                {
                }
                else
                {
                    // The supporter is looked up by the party's Supporter UniqueID. It is switched
                    // on only if its machine is a player machine and the creature is alive.
                    long nHelperID = 0;
                    PartyItem PartyData = ModuleBase<BattleModule>.Instance.GetParty();
                    if (PartyData != null && PartyData.MemberList.Count > 0 && PartyData.Supporter != null)
                    {
                        nHelperID = PartyData.Supporter.UniqueID;
                    }
                    DnmAIStateMachine HelperAI = GetAIMachine(nHelperID);
                    if (HelperAI != null)
                    {
                        DnmMachinePlayer Player = HelperAI as DnmMachinePlayer;
                        if (Player != null && HelperAI.MyCreature != null && HelperAI.MyCreature.IsDead() == false)
                        {
                            Player.m_bRunBaseUpdate = true;
                            // ResetStartPos moves every living actor, the supporter included, to a
                            // start slot, sets JoinGame and adds any missing creature to the pool.
                            ResetStartPos(ListStartPos);

                            ActorUIObj Act = Singleton<BattleUIController>.Instance.GetActorUIObj(nHelperID);
                            if (Act != null)
                            {
                                Act.SetActive(true);
                            }
                        }
                    }
                }

                // UI panels of the actors hidden above are faded only in this dead-member case.
                for (int i = 0; i < ListCloneSelected.Count; i++)
                {
                    Singleton<BattleUIController>.Instance.TwAlphaActorUI(ListCloneSelected[i], true);
                }
            }
        }

        protected virtual void MakeMobModel()
        {
            // Instantiates the mobs already in m_CreaturePool, that is negative IDs from InitMob
            // or InitPVPRival created with bJoinGame true. Wave mobs were created with bJoin
            // false, are not in the pool and are not built here. Drops are assigned only after all
            // pooled mobs exist.
            foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
            {
                if (KV.Value == null)
                {
                    continue;
                }
                Creature.CCreature TempCre = KV.Value;
                if (TempCre.ID >= 0)
                {
                    continue;
                }
                // The mob ID is passed as the index, and bAddInScene follows JoinGame.
                bool bCreate = CreateActor((int)TempCre.ID, TempCre, TempCre.JoinGame, TempCre.JoinGame);
                if (bCreate == false)
                {
                    Debug.Log(string.Format("Error!!! MakeMobModel()--CreateActor(ID={0}",TempCre.ID));
                }
                else if (TempCre is CPVPMob)
                {
                    Singleton<BattleUIController>.Instance.AddPvPSkillValue(TempCre);
                }
            }

            //建立掉落
            ModuleBase<SaveDataMgr>.Instance.AssignDrop();          
        }

        private void MakeSuddenEventCtrller()
        {
            // Builds the combo-event controller from the pooled MM012 model. Each missing piece
            // ends the method without a controller, so m_EventCtrller may stay null. When
            // complete, the controller is registered under key 999, so machine broadcasts and
            // Update reach it.
            SUDDEN EventCombo = ModuleBase<SaveDataMgr>.Instance.GetSuddenData(3);
            if (EventCombo == null)
            {
                return;
            }

            GameObject objModelEventCtrller = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>("MM012");
            if (objModelEventCtrller == null)
            {
                return;
            }
            GameObject objActorEventCtrller = NGUITools.AddChild(gameObject, objModelEventCtrller);
            if (objActorEventCtrller == null)
            {
                return;
            }
            m_EventCtrller = objActorEventCtrller.AddComponent<SuddenEventCtrller>();
            if (m_EventCtrller == null)
            {
                return;
            }
            Actor3DBehaviour Act3DCom = CreateActor3DBehaviour(objActorEventCtrller);
            if (Act3DCom == null)
            {
                return;
            }
            m_EventCtrller.m_ActorObj = objActorEventCtrller;
            if (Act3DCom.m_shadow != null)
            {
                NGUITools.SetActive(Act3DCom.m_shadow, false);
            }

            Act3DCom.SendMessage("SetModelName", objModelEventCtrller.name, SendMessageOptions.DontRequireReceiver);
            Act3DCom.SendMessage("SetActorGrade", 1, SendMessageOptions.DontRequireReceiver);

            //顯示EventCtrller
            Act3DCom.SetListenEvent(objActorEventCtrller);

            ActorBehaviourAdapter ActBev = new ActorBehaviourAdapter();
            ActBev.SetBehaviour(Act3DCom);

            m_EventCtrller.m_Behaviour = ActBev;           
            m_EventCtrller.MakeUpAI();
            m_dicAIMap.Add(999, m_EventCtrller);
        }

        protected void OnErrorPrefab(string sPath, string sMsg)
        {
            // Only logs the failing asset. An empty message is replaced so the log line always
            // says something.
            if (string.IsNullOrEmpty(sMsg))
            {
                sMsg = "Unknow!!!";
            }

            Debug.Log(string.Format("OnErrorPrefab = {0}", sMsg));
        }

        public void OnLoadSceneOK()
        {
            // Adjusts the camera and models, starts the dark fade with OnDarkFadeOK as its
            // callback, and plays the scene effects.
            Singleton<BattleSceneLoader>.Instance.AdjustCameraViewAndModel();

            Singleton<BattleUIController>.Instance.DarkBackgroundFade(OnDarkFadeOK);

            CreateSceneFx();
            Debug.Log("!!!!!!!!  OnLoadSceneOK()  !!!!!!!!!");
        }

        //戰圈隊伍已初始化完成，可以開始執行遊戲的冒險~!
        public void OnDarkFadeOK()
        {            
            // OpenDrama returns true only when an opening drama popup was shown. CheckSuddenEvent
            // then runs as its completion callback; otherwise it runs here at once.
            bool bRunOpening = OpenDrama(BattleDramaType.Opening, CheckSuddenEvent);

            if (bRunOpening == false)
            {
                CheckSuddenEvent();
            }

            // From here Update ticks every machine. Wave and result checks still wait for the run
            // timer that ShowBattleStartFinish starts.
            m_bLoadStart = true;
        }

        void CheckSuddenEvent()
        {
            // With a pending sudden boss the player is asked first. Yes goes through the server in
            // OnYes, and No sets the boss to its end state. Either way the flow ends in
            // OnPlayCutIn.
            if (m_bAskEvent == true)
            {
                //'詢問玩家是否要挑戰[Boss]？";                
                ButtonParam buttons;
                    buttons = new ButtonParam();
                    buttons.buttonText = ConstDataUtil.GetUIText(627);
                    buttons.buttonCallback = OnYes;
                     ButtonParam buttons2;
                    buttons2 = new ButtonParam();
                    buttons2.buttonText = ConstDataUtil.GetUIText(628);
                    buttons2.buttonCallback = OnNo;
                     string strName = string.Empty;
                    Creature.CCreature BossCre = GetBoss();
                    if (BossCre != null)
                    {
                        strName = BossCre.Name;
                    }

                    string strMessage = string.Empty;
                    string strMsg = ConstDataUtil.GetUIText(626);
                    // The boss name replaces the $V1 marker in UI text 626; without a boss it is
                    // replaced by an empty string.
                    strMessage = strMsg.Replace("$V1", strName);
                Singleton<UIManager>.Instance.Popup(UIName.CheckBox,
                    new MessageBoxShower(strMessage, new ButtonParam[] { buttons, buttons2 }));
            }
            else
            {
                OnPlayCutIn();
            }
        }

        public void OnYes(GameObject go)
        {
            // Sends the acceptance to the server; SuddenEventCallback receives the answer.
            ModuleBase<BattleModule>.Instance.SendAcceptSuddenEventToServer(SuddenEventCallback);
        }

        void SuddenEventCallback(bool bSuccess)
        {
            // A refused or failed request is handled exactly like the player choosing No.
            if (bSuccess == false)
            {
                OnNo(null);
                return;
            }

            // Accepted: the boss cut-in plays, and Update starts watching the time for the
            // speed-up buff.
            m_bWaitBossCutIn = true;
            m_bReceiveEvent = true;
            OnPlayCutIn();
        }

        public void OnNo(GameObject go)
        {
            // The boss, if any, is switched to its end state. The cut-in is skipped because
            // m_bWaitBossCutIn is cleared before OnPlayCutIn runs.
            m_bWaitBossCutIn = false;
            Creature.CCreature BossCre = GetBoss();
            if (BossCre != null)
            {
                DnmAIStateMachine ActAI = GetAIMachine(BossCre.ID);
                if (ActAI != null)
                {
                    SwitchState(BossCre.ID, DnmAISTATE.e_STATE_END);
                }
            }

            //'已通知玩家拒絕挑戰，遊戲繼續進行';

            OnPlayCutIn();
        }

        public void OnPlayCutIn()
        {
            // m_bWaitBossCutIn is set by LoadBossData for any boss and by an accepted sudden
            // event. Without it, the start banner follows directly through OnBossInEnd.
            if (m_bWaitBossCutIn == true)
            {
                Singleton<BossCutInController>.Instance.StartCutIn();
            }
            else
            {
                OnBossInEnd();
            }
        }

        public void OnPlayCutInEnd()
        {
            // Tells every machine to show the boss entry, passing the scene's n_BOSS_IN_TYPE and
            // n_VALUE as the two parameters.
            NotifyMachine(3, m_ConstScene.n_BOSS_IN_TYPE, m_ConstScene.n_VALUE, 0f);
        }

        public void OnBossInEnd()
        {
            // Clicks are blocked here and allowed again in StartMachine. The start banner calls
            // ShowBattleStartFinish, which begins the fight.
            UIHelper.UseClick = false;

            Singleton<BattleUIController>.Instance.ShowBattleStart(m_bWaitBossCutIn, ShowBattleStartFinish);
        }

        private void ShowBattleStartFinish(IOperation op)
        {
            // Starts the fight once; a running game timer means it already ran, so repeat calls
            // return. After unloading the start effect it starts every machine, restores settings
            // and UI, reapplies fast-forward and starts the run timer that Update's wave and
            // result checks depend on.
            if(m_RunGameTimer.IsEnable())
            {
                Debug.Log("------------------!!!!!! ShowBattleStartFinish m_RunGameTimer.IsEnable() = true !!!!!!-----------------");
                return;
            }

            Singleton<AssetManager>.Instance.UnloadAsset(AssetHelper.GetFX(ModuleBase<BattleModule>.Instance.BattleStartFxName),true);
            Resources.UnloadUnusedAssets();
            Debug.Log("------------------ShowBattleStartFinish-----------------");
            StartMachine();
            
            ModuleBase<SaveDataMgr>.Instance.DoLoadBattleSetting();
            Singleton<BattleUIController>.Instance.RefreshFullAutoUI(Singleton<BattleUIController>.Instance.m_bFullAuto);
            Singleton<BattleUIController>.Instance.ActorSeclectNext();
            //顯示右下角UI
            if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.PVP)
            { 
            }
            else
            {
                NGUITools.SetActive(Singleton<BattleUIController>.Instance.m_BottomRight, true);
            }

            Singleton<BattleUIController>.Instance.OnTweenYGroupActorUI();
            //遊戲倍數
            int nFastMul = Singleton<BattleUIController>.Instance.FastMultiple;
            // The saved multiple is reapplied by resetting it to 0 and stepping forward once per
            // level: a saved value of 2 gives two OnRefreshFastForward(1) calls.
            Singleton<BattleUIController>.Instance.FastMultiple = 0;
            for (int i = 1; i <= nFastMul; i++) 
            {                
                Singleton<BattleUIController>.Instance.OnRefreshFastForward(1);
            }
            // Update reads m_fRunGameSec from this timer, and its checks after the machine tick
            // run only once the value is above zero.
            m_fRunGameSec = 0f;
            m_RunGameTimer.Start();
            Debug.Log("------------------m_RunGameTimer.Start()-----------------");
        }
        //Funcation：創建角色實例
        public bool CreateActor(
            int nIndex,
            Creature.CCreature NewCreature,
            bool bJoinGame,
            bool bAddInScene)
        {
            // Looks up the model prefab in the object pool under the creature's s_MODEL atlas
            // name, the name OnGetAssetToken used as the key when the asset loaded. A missing
            // prefab is logged and replaced by the MM028 model at model rate 1; only if that also
            // fails does it return false. With bAddInScene false it stops after the lookup and
            // returns true.
            if (NewCreature == null)
            {
                return false;
            }
            long nIdentify = NewCreature.m_Attribute.m_nIdentify;
            string sAtlasName = NewCreature.m_Avatar.m_sAtlasName;
            //藉由路徑名稱--取得角色Prefab
            GameObject prefabPlayer = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(sAtlasName);
            if (prefabPlayer == null)
            {
                Debug.Log(string.Format("ERROR 找不到 {0} 的Prefab檔案", sAtlasName));
                prefabPlayer = ResourcesManager.LoadModelPrefab("MM028");
                if (NewCreature.m_BaseData != null)
                {
                    NewCreature.m_BaseData.f_MODEL_RATE = 1f;
                }
                if (prefabPlayer == null)
                {
                    return false;
                }
            }

            if (bAddInScene == false)
            {
                return true;
            }

            // Returns true once a prefab exists, whatever AddActorObjInScene returns.
            AddActorObjInScene(prefabPlayer, NewCreature, bJoinGame);
            return true;
        }

        protected virtual Actor3DBehaviour CreateActor3DBehaviour(GameObject attachedObject)
        {
            // Hook that lets a subclass attach its own Actor3DBehaviour. It is used for every
            // creature model and for the event controller.
            return attachedObject.AddComponent<Actor3DBehaviour>();
        }

        //Funcation：將角色Instatiate實例化至遊戲之中
        public bool AddActorObjInScene(
            GameObject ActorPrefab,
            Creature.CCreature NewCre,
            bool bJoinGame)
        {
            // Instantiates the prefab under this object and wires it up: name Actor plus ID, an HP
            // bar chosen by the ID sign (none for clones), behaviour and adapter, position, facing
            // and scale, and finally the AI machine from RegisterAI. Returns false on a missing
            // prefab, creature, instance or machine.
            if (ActorPrefab == null)
            {
                return false;
            }
            if (NewCre == null)
            {
                return false;
            }

            GameObject ActorObj = NGUITools.AddChild(this.gameObject, ActorPrefab);
            if (ActorObj == null)
            {
                return false;
            }
            // The creature with identity 1 becomes the UI controller's main character object.
            if (NewCre.m_Attribute.m_nIdentify == 1)
            {
                Singleton<BattleUIController>.Instance.MainChar = ActorObj;
            }

            ActorObj.name = "Actor" + NewCre.ID;

            //傳遞Prefab角色名稱
            ActorObj.BroadcastMessage("SetModelName", ActorPrefab.name, SendMessageOptions.DontRequireReceiver);

            //hp_bar預載
            TimerBar HpBar = null;

            // Clones get their bar later in CloneModel. Actors with a positive ID also get the
            // focus scale tween, and mobs use the mob bar prefab.
            if (NewCre.IsCloneModel)
            {
                HpBar = null;
            }
            else if (NewCre.ID > 0)
            {
                HpBar = Attach_HP_BAR(ActorObj, "HP_BAR_ACTOR", NewCre.m_BaseData.f_MODEL_RATE);
                Singleton<PlayCtrller>.Instance.AddTwScaleForFocus(ActorObj);
            }
            else
            {
                HpBar = Attach_HP_BAR(ActorObj, "HP_BAR_MOB", NewCre.m_BaseData.f_MODEL_RATE);
            }
            Actor3DBehaviour Act3DCom = CreateActor3DBehaviour(ActorObj);
            Act3DCom.moveSpeed = NewCre.m_BaseData.f_SPEED;
            //HP_BAR_ACTOR,HP_BAR_MOB
            Act3DCom.m_LifeBar = HpBar;
            Act3DCom.SetListenEvent(ActorObj);
            if (HpBar != null && HpBar.m_BarObj)
            {
                // The bar's denominator is the creature's MaxHP, so the slider shows HP as a
                // fraction of it.
                HpBar.m_fDenominator = NewCre.MaxHP;
                Act3DCom.m_HPBarTrans = HpBar.m_BarObj.transform;
            }

            ActorBehaviourAdapter ActBev = new ActorBehaviourAdapter();
            ActBev.SetBehaviour(Act3DCom);

            // Every model faces the point (0, 0, -18): a creature at (-14, 0, 5) gets the
            // direction (14, 0, -23). Scale is the model rate on all three axes.
            Vector3 TempPos = new Vector3(0, 0, -18);
            Vector3 vPos = NewCre.m_Attribute.m_vCurPos;
            Vector3 InitPos = new Vector3(vPos.x, vPos.y, vPos.z);
            Vector3 Direct = TempPos - InitPos;

            float fScale = NewCre.m_BaseData.f_MODEL_RATE;

            Act3DCom.CachedTransform.localPosition = InitPos;
            Act3DCom.CachedTransform.localRotation = Quaternion.LookRotation(Direct);
            Act3DCom.CachedTransform.localScale = Vector3.Scale(Vector3.one, new Vector3(fScale, fScale, fScale));

            // RegisterAI returns the existing machine for a known ID, so a second call for the
            // same creature reuses it.
            DnmAIStateMachine AIMachine = RegisterAI(NewCre, ActorObj);
            if (AIMachine == null)
            {
                string strError = string.Format("RegisterAI{0} false",NewCre.ID);
                Debug.Log(strError);
                return false;
            }
            AIMachine.m_Behaviour = ActBev;

            if (bJoinGame)
            {
                // Hands this same dictionary, not a copy, to the static
                // DnmAIStateMachine.m_CreaturePool that CheckDoublePic, GetAllRectInScene and
                // EnableCollider iterate. Until a joining creature passes here, those static
                // helpers see whatever pool was assigned before.
                DnmAIStateMachine.m_CreaturePool = m_CreaturePool;
            }

            // Move effect, avatar set-up and the first life bar update come last, after the
            // machine is registered.
            Act3DCom.AddMoveEffect(NewCre.MoveEffect);
            Act3DCom.InitAvatar(Act3DCom.ActorGrade, Act3DCom.ActorModelName, Act3DCom.ActorGender, Act3DCom.ActorWeaponID);
            Act3DCom.UpdateLifeBar(true);
            return true;
        }
        //Funcation：掛上角色頭上的hp條
        public TimerBar Attach_HP_BAR(GameObject actorObj, string sHPPrefab, float modelScale)
        {

            // Builds an HP slider and a damage slider above the actor and returns them wrapped in
            // a TimerBar. It returns null, with no bar, if either prefab or either clone is
            // missing. Both sliders start hidden.
            if (string.IsNullOrEmpty(sHPPrefab))
            {
                return null;
            }

            GameObject objHPSlider = ResourcesManager.LoadActorComponent(sHPPrefab);
            if (objHPSlider == null)
            {
                return null;
            }
            GameObject objDMGSlider = ResourcesManager.LoadActorComponent("HP_BAR_DAMAGE");
            if (objDMGSlider == null)
            {
                return null;
            }
            GameObject objHPSliderClone = NGUITools.AddChild(actorObj, objHPSlider);
            if (objHPSliderClone == null)
            {
                return null;
            }
            GameObject objDMGSliderClone = NGUITools.AddChild(actorObj, objDMGSlider);
            if (objDMGSliderClone == null)
            {
                return null;
            }
            // The bar is scaled against the model scale so it keeps the same world size. A model
            // rate of 1.3 gives 0.013 / 1.3 = 0.01, which the parent scale of 1.3 cancels. Both
            // bars sit 8.76 units above the model origin.
            float fRate = 0.013f / modelScale;
            objHPSliderClone.transform.localScale = Vector3.one * fRate;
            objHPSliderClone.transform.localPosition = new Vector3(0f, 8.76f, 0f);
            objDMGSliderClone.transform.localScale = Vector3.one * fRate;
            objDMGSliderClone.transform.localPosition = new Vector3(0f, 8.76f, 0f);

            //hp條面向鏡頭
            Billboard HPBill = actorObj.GetComponentInChildren<Billboard>();
            if (HPBill != null)
            {
                HPBill.m_Camera = m_3DCamera;
            }
            Billboard DMGBill = objDMGSliderClone.GetComponent<Billboard>();
            if (DMGBill != null)
            {
                DMGBill.m_Camera = m_3DCamera;
            }


            // Every sprite under the actor is pushed up in depth by the number of players plus
            // enemies counted so far, times the sprite count. With 3 sprites and 5 creatures
            // counted the offset is 15, so later creatures' bars get higher depths than earlier
            // ones.
            UISprite[] aSprite = actorObj.GetComponentsInChildren<UISprite>();
            int nCount = (m_PlayerNum + m_EnemyNum) * aSprite.Length;

            foreach (UISprite spr in aSprite)
            {
                spr.depth += nCount;
            }            
            UISlider hpBarSlider = objHPSliderClone.GetComponent<UISlider>();
            UISlider DamageSlider = objDMGSliderClone.GetComponent<UISlider>();

            TimerBar TB = new TimerBar();
            TB.Slider = hpBarSlider;
            TB.DamageSlder = DamageSlider;
            TB.m_Label = objHPSliderClone.GetComponentInChildren<UILabel>();
            TB.m_BarObj = objHPSliderClone;
            NGUITools.SetActive(objHPSliderClone, false);
            NGUITools.SetActive(objDMGSliderClone, false);
            return TB;
        }

        /*
         * 創建角色頭上的仇恨值Label
         */
        public static UILabel Attach_Label_HateValue(GameObject actorObj)
        {
            // Returns the existing hate label under the actor if there is one, so repeated calls
            // do not stack labels. Otherwise it loads the debug label prefab, names it so the next
            // lookup finds it, and places it 10.5 units up, facing the 3D camera.
            if (actorObj == null)
            {
                return null;
            }

            GameObject ExistThis = actorObj.FindInChild("Label - HateValue");
            if (ExistThis != null)
            {
                return ExistThis.GetComponent<UILabel>();
            }

            GameObject objLabel = ResourcesManager.LoadPreRes("DebugUI/Label - HateValue") as GameObject;
            if (objLabel == null)
            {
                return null;
            }
            GameObject objLabelClone = NGUITools.AddChild(actorObj, objLabel);
            if (objLabelClone == null)
            {
                return null;
            }
            objLabelClone.name = "Label - HateValue";
            objLabelClone.transform.localScale = Vector3.one;
            objLabelClone.transform.localPosition = new Vector3(0f, 10.5f, 0f);

            Billboard Bill = objLabelClone.GetComponentInChildren<Billboard>();
            if (Bill != null)
            {
                Bill.m_Camera = Singleton<DnmAIModule>.Instance.m_3DCamera;
            }
            return objLabelClone.GetComponent<UILabel>();
        }

        public static void AddCircle(GameObject actorObj, float fR)
        {
            // Adds a hidden circle of radius fR in the actor's local XZ plane, once per actor; an
            // actor that already has a LineRenderer is left alone. EnableCircle shows or hides the
            // circle.
            LineRenderer lineRenderer = actorObj.GetComponent<LineRenderer>();
            if (lineRenderer != null)
            {
                return;
            }

            float fPi = Mathf.PI;

            float _fStep = 0.1f;

            // (int)(2π / 0.1) gives 62 vertices. The loop below produces the angles 0, 0.1 ...
            // 6.2, which is 63 values, so the stop at i >= 62 keeps SetPosition inside the 62
            // slots.
            int vertexCount = (int)((2 * fPi) / _fStep);

            Color clrBegin = new Color(1f, 1f, 1f, 1f);
            Color clrEnd = new Color(1f, 1f, 1f, 1f);

            lineRenderer = actorObj.AddComponent<LineRenderer>();
            lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
            lineRenderer.useWorldSpace = false;
            lineRenderer.enabled = false;
            lineRenderer.SetColors(clrBegin, clrEnd);
            lineRenderer.SetWidth(0.2f, 0.2f);
            lineRenderer.SetVertexCount(vertexCount);

            int i = 0;
            for (float theta = 0f; theta < 2 * fPi; theta += 0.1f)
            {
                if (i >= 62)
                {
                    break;
                }

                float x = fR * Mathf.Cos(theta);
                float z = fR * Mathf.Sin(theta);

                Vector3 pos = new Vector3(x, 0, z);
                lineRenderer.SetPosition(i, pos);
                i++;
            }
        }

        public static void AddCircle(float fSetR = 0f)
        {
            // Adds a scan circle to every machine whose creature ID is positive. The radius comes
            // from the creature's RadiusScan unless a positive fSetR overrides it for all of them.
            foreach (KeyValuePair<long, DnmAIStateMachine> KV in Singleton<DnmAIModule>.Instance.m_dicAIMap)
            {
                DnmAIStateMachine MyAI = KV.Value;
                if (MyAI == null)
                {
                    continue;
                }
                if (MyAI.MyCreatureID <= 0)
                {
                    continue;
                }
                if (MyAI.MyCreature == null)
                {
                    continue;
                }
                float fR = MyAI.MyCreature.RadiusScan;
                if (fSetR > 0f)
                {
                    fR = fSetR;
                }
                AddCircle(MyAI.m_ActorObj, fR);
            }
        }

        public static void EnableCircle(GameObject actorObj, bool bEnable)
        {
            // Does nothing on an actor that has no circle.
            LineRenderer lineRenderer = actorObj.GetComponent<LineRenderer>();

            if (lineRenderer == null)
            {
                return;
            }
            lineRenderer.enabled = bEnable;
        }

        public static void AddTargetLine(DnmAIStateMachine MyAI)
        {
        }
        //Funcation：將玩家隊伍實體化
        public virtual CActor InitActor(
            int nIndex,
            CardItem ServerCardData,
            Vector3 vPos,
            bool bJoinGame)
        {
            // Turns one server card into a CActor: identity, avatar, weapon, skills, passives, HP
            // and stats, then queues every asset it needs. It builds no model; MakeActorModel or
            // InitActorModel does that later. Returns null on a bad index, a missing card or
            // CARD_DATA, or an ID already pooled, and in that last case no assets are queued.
            if (nIndex <= 0)
            {
                return null;
            }

            if (ServerCardData == null)
            {
                return null;
            }

            int nTableID_200000s = 200000;

            // The card row is found at 200000 plus the card ID, so card 27 gives 200027.
            int nFullID_200000s = nTableID_200000s + ServerCardData.CardID;
            if (nFullID_200000s <= 0)
            {
                return null;
            }


            // A zero battle ID takes the card's UniqueID, and the identity falls back to nIndex
            // while it is still zero or less. CloneModel sets BattleGameUniqueID beforehand to
            // give each clone its own ID.
            if (ServerCardData.BattleGameUniqueID == 0)
            {
                ServerCardData.BattleGameUniqueID = ServerCardData.UniqueID;
            }

            long nIdentify = ServerCardData.BattleGameUniqueID;

            CActor NewCAct = new CActor();
            CARD_DATA CardData = LoadCardData(nFullID_200000s);

            if (nIdentify <= 0)
            {
                nIdentify = nIndex;
            }
            if (CardData == null)
            {
                Debug.Log(string.Format("Error: Load CardData({0})", nFullID_200000s));
                return null;
            }
            // HP saved from a previous stage, when present, replaces the card HP further down.
            int nHpBybass = 0;
            ActorSaveData SaveData = ModuleBase<SaveDataMgr>.Instance.GetActorSaveData(nIdentify);
            if (SaveData != null)
            {
                nHpBybass = SaveData.m_nHP;
            }

            NewCAct.m_ServerData = ServerCardData;
            NewCAct.m_ConstData = CardData;

            NewCAct.m_Attribute.m_nIdentify = nIdentify;
            NewCAct.m_Attribute.m_vCurPos = vPos;
            NewCAct.m_Attribute.m_nIndex = nIndex;
            NewCAct.m_Attribute.m_nLevel = ServerCardData.Level;

            NewCAct.m_Avatar.m_nFullID = nFullID_200000s;
            NewCAct.m_Avatar.m_sAtlasName = CardData.s_MODEL;

            //卡面武器
            int nTableID_5100000s = 5100000;
            // The weapon item full ID is 5100000 plus the half weapon ID, so a half ID of 7 gives
            // 5100007. A half ID of 0 or less leaves the sum at or below 5100000, and the card's
            // default weapon is used instead.
            int nFullID_5100000s = nTableID_5100000s + ConstDataUtil.FullToHalf(ServerCardData.WeaponID);

            if (nFullID_5100000s <= nTableID_5100000s)
            {
                //假如沒有選武器，預設使用模板武器
                NewCAct.m_Avatar.m_nWeaponID = CardData.n_DF_WEAPON;

            }
            else
            {
                NewCAct.m_Avatar.m_nWeaponID = nFullID_5100000s;
            }

            // Rarity sets the grade, but a card texture index of 0 or more overrides it with index
            // + 1.
            NewCAct.m_Avatar.m_nGrade = ServerCardData.Rare;
            NewCAct.m_Avatar.m_nGender = CardData.n_GENDER;

            if (CardData.n_TEXTURES >= 0)
            {
                NewCAct.m_Avatar.m_nGrade = CardData.n_TEXTURES + 1;
            }

            // Voices are filled only while the list is still null, with up to two non-empty
            // entries.
            if (NewCAct.m_Attribute.m_listVoice == null)
            {
                NewCAct.m_Attribute.m_listVoice = new List<string>();

                if (!ComMethod.StrIsNullCheck(CardData.s_VOICE_1))
                {
                    NewCAct.m_Attribute.m_listVoice.Add(CardData.s_VOICE_1);
                }

                if (!ComMethod.StrIsNullCheck(CardData.s_VOICE_2))
                {
                    NewCAct.m_Attribute.m_listVoice.Add(CardData.s_VOICE_2);
                }
            }

            // Skill IDs from the server are half IDs; those above zero are widened with HalfToFull
            // on base 3. Only indices 1 and 4 get a leader skill, chosen by the battle's party or
            // friend second-skill setting.
            int nHalfBase = 3;
            int nNormalAtk = ServerCardData.NormalAttackSkillID;
            int nLeaderActive = ServerCardData.ActiveSkillID;
            int nMainExtra = 0;
            int nMainAbility = 0;
            int nSubAbility = 0;

            if (nIndex == 1)
            {
                if (ModuleBase<BattleModule>.Instance.CurrentBattleInfo != null)
                {
                    nMainExtra = ServerCardData.LeaderSkillNow(
                        ModuleBase<BattleModule>.Instance.CurrentBattleInfo.usePartySecondSkill);
                }
            }
            else if (nIndex == 4)
            {
                if (ModuleBase<BattleModule>.Instance.CurrentBattleInfo != null)
                {
                    nMainExtra = ServerCardData.LeaderSkillNow(
                        ModuleBase<BattleModule>.Instance.CurrentBattleInfo.useFriendSecondSkill);
                }
            }

            if (ServerCardData.MainSlotSkill != null)
            {
                nMainAbility = ConstDataUtil.HalfToFull(ServerCardData.MainSlotSkill.SkillID, nHalfBase);
            }
            if (ServerCardData.SubSlotSkill != null)
            {
                nSubAbility = ConstDataUtil.HalfToFull(ServerCardData.SubSlotSkill.SkillID, nHalfBase);
            }

            //half轉full
            if (nMainExtra > 0)
            {
                nMainExtra = ConstDataUtil.HalfToFull(nMainExtra, nHalfBase);
            }
            if (nLeaderActive > 0)
            {
                nLeaderActive = ConstDataUtil.HalfToFull(nLeaderActive, nHalfBase);
            }
            if (nNormalAtk > 0)
            {
                nNormalAtk = ConstDataUtil.HalfToFull(nNormalAtk, nHalfBase);
            }

            // The normal attack comes from the weapon item's skill when that item and skill exist,
            // otherwise from the card's normal attack ID. The attack distance below is that
            // skill's n_MODIFY_RANGE.
            SKILL_DATA FoundSkillData = null;
            if (nFullID_5100000s > 0)
            {
                ITEM_DATA WeaponData = ConstDataReader.Instance.GetRowByFullID<ITEM_DATA>(nFullID_5100000s);
                if (WeaponData != null)
                {
                    FoundSkillData = LoadSkillData(WeaponData.n_SKILL_ID);
                }
            }

            if (FoundSkillData == null)
            {
                FoundSkillData = LoadSkillData(nNormalAtk);
            }

            Debug.Log(string.Format("nNormalAtk = {0}", FoundSkillData == null ? 0 : ConstDataUtil.HalfToFull(FoundSkillData.n_ID, nHalfBase)));
            NewCAct.m_Attribute.m_NormalAtk = FoundSkillData;
            // Leader and special attacks are loaded from the widened IDs; an ID of 0 gives null.
            NewCAct.m_Attribute.m_LeadAtk = LoadSkillData(nMainExtra);
            NewCAct.m_Attribute.m_SpecialAtk = LoadSkillData(nLeaderActive);

            // m_listSkillData gets the main slot skill even when it is null; the cooldown loop
            // below skips null entries.
            NewCAct.m_Attribute.m_listSkillData.Add(LoadSkillData(nMainAbility));

            if (NewCAct.m_Attribute.m_NormalAtk != null)
            {
                NewCAct.m_Attribute.m_nAtkDistance = NewCAct.m_Attribute.m_NormalAtk.n_MODIFY_RANGE;
                nNormalAtk = ConstDataUtil.HalfToFull(FoundSkillData.n_ID, nHalfBase);
            }

            // Equipment effects of item type 63 and the sub slot skill become passives, and they
            // are also cached so their assets load.
            ItemType itemType = (ItemType)63;
            //從卡片中挑出裝備技能
            List<int> listPassiveSkill = ServerCardData.GetEQEffectList(itemType);
            if (listPassiveSkill != null && listPassiveSkill.Count > 0)
            {
                NewCAct.PassiveSkillList.AddRange(listPassiveSkill);
                NewCAct.m_Attribute.m_listCacheSkillID.AddRange(listPassiveSkill);
            }

            NewCAct.PassiveSkillList.Add(nSubAbility);
            NewCAct.m_Attribute.m_listCacheSkillID.Add(nSubAbility);

            // In assist battles the assist buff is added as a passive and HP is set to MaxHP.
            if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.ASSIST)
            {
                int nAssistBuffID = ModuleBase<AssistModule>.Instance.AssistBattleBuffID;
                if (nAssistBuffID > 0)
                {
                    NewCAct.PassiveSkillList.Add(nAssistBuffID);
                    NewCAct.m_Attribute.m_listCacheSkillID.Add(nAssistBuffID);
                    NewCAct.HP = NewCAct.MaxHP;
                }
            }

            AddPartyCombineSkill(NewCAct, ModuleBase<PartyModule>.Instance.GetCurrentPartyActiveChemistries());
            // m_listCacheSkillID collects every skill ID whose performance assets PreLoadSkillFx
            // queues. Zero entries are added too and skipped there. GetExtraSkillList then appends
            // the skills these ones trigger.
            NewCAct.m_Attribute.m_listCacheSkillID.Add(nNormalAtk);
            NewCAct.m_Attribute.m_listCacheSkillID.Add(nMainExtra); //隊長技能
            NewCAct.m_Attribute.m_listCacheSkillID.Add(nLeaderActive); //隊長ACTIVE技能
            NewCAct.m_Attribute.m_listCacheSkillID.Add(nMainAbility); //主技能
            NewCAct.m_Attribute.m_listCacheSkillID.Add(nSubAbility); //副技能
            List<int> listExSkillID = GetExtraSkillList(NewCAct);
            if (listExSkillID != null && listExSkillID.Count > 0)
            {
                NewCAct.m_Attribute.m_listCacheSkillID.AddRange(listExSkillID);
            }

            // Save data HP wins over the card HP. HP of 0 or less marks the actor dead, and
            // MakeActorModel then hides it.
            NewCAct.m_Attribute.m_nHP = (int)ServerCardData.HealthPoint; //HP
            NewCAct.m_BaseData.n_MaxHP = (int)ServerCardData.HealthPoint; //HP            
            if (SaveData != null)
            {
                NewCAct.m_Attribute.m_nHP = nHpBybass;
            }
            if (NewCAct.m_Attribute.m_nHP <= 0)
            {
                NewCAct.m_Attribute.m_bDead = true;
            }

            // The base scale is forced to 1 if ModelS or anything else left it at 0 or less.
            if (m_fModelBaseScale <= 0)
            {
                m_fModelBaseScale = 1f;
            }

            //基本移動力再除以100
            NewCAct.m_BaseData.f_SPEED = NewCAct.m_ConstData.n_SPEED * 0.01f;
            NewCAct.m_BaseData.n_ROLE_TYPE = NewCAct.m_ConstData.n_ROLE_TYPE;
            NewCAct.m_BaseData.n_MAGICAREA =(int)ServerCardData.MagicField;
            NewCAct.m_BaseData.n_HITRATE = (int)ServerCardData.HitRate;
            NewCAct.m_BaseData.n_CRI = (int)ServerCardData.CriticalRate;
            NewCAct.m_BaseData.n_CRI_PROPORTION = (int)ServerCardData.CriticalDamage;
            NewCAct.m_BaseData.n_ANTICRTHIT = (int)ServerCardData.ResistCritical;
            NewCAct.m_BaseData.n_DODGE = (int)ServerCardData.Dodge;
            // Model rate is n_MODEL_RATE / 100 times m_fModelBaseScale: 120 at base 1 gives 1.2,
            // and at base 0.8 it gives 0.96.
            NewCAct.m_BaseData.f_MODEL_RATE = (NewCAct.m_ConstData.n_MODEL_RATE * 0.01f) * m_fModelBaseScale;
            NewCAct.m_BaseData.f_ACT_SPEED = 1f;
            //攻、防
            NewCAct.m_BaseData.n_ATK = (int)ServerCardData.Attack;
            NewCAct.m_BaseData.n_DEF = (int)ServerCardData.Defence;

            // Auto actions are parsed from the card's roaming string by MakeAutoCmd, which returns
            // null for an empty string.
            NewCAct.m_Attribute.m_listAutoAction = MakeAutoCmd(NewCAct.m_ConstData.s_ROAMING_MODE);

            // Cooldown slots are registered in the order of m_listSkillData, skipping nulls, and
            // ClearAllCD runs only after all are registered.
            foreach (SKILL_DATA FoundItem in NewCAct.m_Attribute.m_listSkillData)
            {
                if (FoundItem == null)
                {
                    continue;
                }

                NewCAct.m_SkillCD.AddCD(FoundItem.n_COOLDOWN);
            }
            NewCAct.m_SkillCD.ClearAllCD();

            //--start--------準備Load的資料
            List<string> ListResPath = new List<string>();            
            int nSharpness = 0;
            int nTexture = 0;
            string sWeaponAtlas = string.Empty;

            // Paths queued: the model, the move effect, the weapon model and texture when the
            // weapon has an atlas, the four model textures 0 to 3, and each voice.
            ConstDataUtil.GetWeaponAvatarInfo(NewCAct.m_Avatar.m_nWeaponID, ref sWeaponAtlas, ref nSharpness, ref nTexture);
            
            ListResPath.Add(AssetHelper.GetAssetRes("Actor/",NewCAct.m_Avatar.m_sAtlasName));
            ListResPath.Add(AssetHelper.GetAssetRes("Effect/", NewCAct.m_ConstData.s_FX_MOVE));
            if (string.IsNullOrEmpty(sWeaponAtlas) == false)
            {
                ListResPath.Add(AssetHelper.GetAssetRes("Weapon/", sWeaponAtlas));
                ListResPath.Add(AssetHelper.GetAssetRes("WeaponTexture/", sWeaponAtlas + "_" + nTexture));
            }
            
            for (int i = 0; i <= 3; i++)
            {
                // Texture paths follow the pattern model/model_i; for PM007 they are PM007/PM007_0
                // to PM007/PM007_3, the form of the fixed texture path LoadAwake adds.
                string objActorTexture = string.Format("{0}/{0}_{1}", NewCAct.m_Avatar.m_sAtlasName, i);

                ListResPath.Add(AssetHelper.GetAssetRes("ActorTexture/", objActorTexture));
            }
            
            if (NewCAct.m_Attribute.m_listVoice != null)
            {
                for (int i = 0; i < NewCAct.m_Attribute.m_listVoice.Count; i++)
                {
                    ListResPath.Add(AssetHelper.GetAssetRes("Voice/", NewCAct.m_Attribute.m_listVoice[i]));
                }
            }

            // Creatures summoned by the cached skills also get their model assets queued.
            List<int> listExtraID = GetExtraCreID(NewCAct.m_Attribute.m_listCacheSkillID);
            if (listExtraID != null)
            {
                for (int i = 0; i < listExtraID.Count; i++)
                {
                    int nExtraCreFullID = listExtraID[i];
                    
                    //召喚角色添加Load Asset
                    AddExtraModelRes(nExtraCreFullID, ListResPath);                   
                }
            }

            // Only joining actors enter m_CreaturePool now. Others, like the supporter, enter
            // later through ResetStartPos.
            NewCAct.JoinGame = bJoinGame;
            if (bJoinGame)
            {
                if (m_CreaturePool.ContainsKey(NewCAct.ID))
                {
                    return null;
                }
                m_CreaturePool.Add(NewCAct.ID, NewCAct);
            }

            // The paths are recorded twice: in the load list and in partyAssets for OnClearBatch.
            m_ListPrefabPath.AddRange(ListResPath);
            partyAssets.AddRange(ListResPath);
            m_ListInitCre.Add(NewCAct);

            return NewCAct;
        }


        public List<Module_Syntax.CSyntax_Action> MakeAutoCmd(string strCmd)
        {
            // Parses a semicolon list of action numbers into commands, so "3;x;5" yields the
            // commands for 3 and 5. Empty parts, non-numbers, numbers the factory does not know,
            // and items that are not CSyntax_Action are skipped. Null comes back for an empty
            // string or a missing factory; otherwise the list may be empty.
            if (string.IsNullOrEmpty(strCmd))
            {
                return null;
            }
            if (m_ActionFactory == null)
            {
                return null;
            }
            string[] aData = strCmd.Split(';');

            List<Module_Syntax.CSyntax_Action> ListAction = new List<Module_Syntax.CSyntax_Action>();            
            foreach (string LoadKey in aData)
            {
                if (string.IsNullOrEmpty(LoadKey))
                {
                    continue;
                }

                int nAction = 0;

                bool bOK = int.TryParse(LoadKey, out nAction);
                if (!bOK)
                {
                    continue;
                }

                Module_Syntax.CSyntaxItem NewItem = m_ActionFactory.CreateAutoCmd(nAction);
                if (NewItem == null)
                {
                    continue;
                }

                Module_Syntax.CSyntax_Action Action = NewItem as Module_Syntax.CSyntax_Action;
                if (Action == null)
                {
                    continue;
                }

                ListAction.Add(Action);                
            }

            return ListAction;
        }

        //依出生區域建立一組波次怪物
        public bool CreateMobByBornArea(
            long nNewSeqID,
            int nNum,
            List<MOB_JOYIN> vListMobJoin,
            List<int> vListBorn,
            int nTeam,
            bool bJoin)
        {
            // Creates nNum mob data entries with IDs counting down from nNewSeqID, each placed on
            // vListBorn in turn. Returns false with no scene, or as soon as a mob ID is zero or
            // less, in which case mobs made before remain. A failed InitMob is logged and its ID
            // skipped. m_nNewMobID follows the last success.
            if (m_ConstScene == null)
            {
                return false;
            }

            int nBornCount = vListBorn.Count;
            for (int i = 0; i < nNum; i++)
            {
                nNewSeqID--;
                MOB_JOYIN MobJoin = null;
                int nMobID = 0;
                int nJoinIdx = 0;
                // Team 1 with a positive n_MOB_HIDE_NUM is the hidden first wave: mob IDs come
                // from SaveDataMgr.GetNextMobID and the row from the first join entry. Every other
                // wave picks one random entry of vListMobJoin for both the mob ID and the row.
                if (m_ConstScene.n_MOB_HIDE_NUM > 0 && nTeam == 1)
                {
                    nMobID = ModuleBase<SaveDataMgr>.Instance.GetNextMobID();
                    MobJoin = vListMobJoin[nJoinIdx];
                }
                else
                {
                    nJoinIdx = UnityEngine.Random.Range(0, vListMobJoin.Count);
                    nMobID = vListMobJoin[nJoinIdx].n_MOB_ID;
                    MobJoin = vListMobJoin[nJoinIdx];
                }

                if (nMobID <= 0)
                {
                    Debug.Log(string.Format("ERROR !!!!!!!!  CreateMobByBornArea({0}) Born({1})  !!!!!!!!!", nMobID, i));
                    return false;
                }

                // Born positions repeat in list order, so 8 mobs on the six outside borns get 7,
                // 8, 9, 10, 11, 12, 7, 8.
                int nBornIdx = i % nBornCount;
                int nBorn = vListBorn[nBornIdx];
                bool bOk = InitMob(nNewSeqID, nMobID, bJoin, nTeam, nBorn, MobJoin);
                if (bOk)
                {
                    m_nNewMobID = nNewSeqID;
                }
                else
                {
                    Debug.Log(string.Format("ERROR !!!!!!!!  CreateMobByBornArea({0}) Born({1})  !!!!!!!!!", nMobID, i));
                }
            }

            // A value still at zero or above means no ID was allocated, for example nNum 0 with a
            // start ID of 0.
            if (nNewSeqID >= 0)
            {
                Debug.Log("ERROR !!!!!!!!  No n_MOB_BORN  !!!!!!!!!");
                return false;
            }

            return true;
        }

        //場景初始化
        private bool LoadMobDefault()
        {
            // Creates one joining field mob for each of the scene's six born slots that holds a
            // positive value, at born number slot + 1, with IDs -1, -2 and so on taken from
            // successes only. Slots 5, 0, 3, 0, 0, 1 give borns 1, 3 and 6 with IDs -1, -2, -3.
            // Returns false with no scene, no scene mob ID or no mob created.
            if (m_ConstScene == null)
            {
                return false;
            }

            List<int> ListMobBorn = new List<int>();
            ListMobBorn.Add(m_ConstScene.n_MOB_BORN1);
            ListMobBorn.Add(m_ConstScene.n_MOB_BORN2);
            ListMobBorn.Add(m_ConstScene.n_MOB_BORN3);
            ListMobBorn.Add(m_ConstScene.n_MOB_BORN4);
            ListMobBorn.Add(m_ConstScene.n_MOB_BORN5);
            ListMobBorn.Add(m_ConstScene.n_MOB_BORN6);

            List<int> ListMobID = new List<int>();
            if (m_ConstScene.n_MOB_ID_1 > 0)
            {
                ListMobID.Add(m_ConstScene.n_MOB_ID_1);
            }
            if (m_ConstScene.n_MOB_ID_2 > 0)
            {
                ListMobID.Add(m_ConstScene.n_MOB_ID_2);
            }
            if (m_ConstScene.n_MOB_ID_3 > 0)
            {
                ListMobID.Add(m_ConstScene.n_MOB_ID_3);
            }
            if (ListMobID.Count <= 0)
            {
                Debug.Log("ERROR !!!!!!!!  No n_MOB_ID  !!!!!!!!!");
                return false;
            }

            long nIdentify = 0;
            for (int i = 0; i < ListMobBorn.Count; i++)
            {
                if (ListMobBorn[i] <= 0)
                {
                    continue;
                }
                long nNewSeqID = nIdentify - 1;

                int nBorn = i + 1;
                // The mob type comes from SaveDataMgr.GetNextMobID; only a cheat scene picks
                // randomly among the scene's mob IDs. The scene mob list is still required to be
                // non-empty above.
                int nNowMobID = ModuleBase<SaveDataMgr>.Instance.GetNextMobID();
                if (BattleSceneLoader.m_sCheatCodeSceneID > 0)
                {
                    int nIdxMobRandom = UnityEngine.Random.Range(0, ListMobID.Count);
                    nNowMobID = ListMobID[nIdxMobRandom];
                }
                bool bOk = InitMob(nNewSeqID, nNowMobID, true, 0, nBorn, null);
                if (bOk)
                {
                    nIdentify = nNewSeqID;
                }
                else
                {
                    Debug.Log(string.Format("ERROR !!!!!!!!  InitMob({0}) Born({1})  !!!!!!!!!", nNowMobID, i));
                }
                // m_nNewMobID tracks the last successful ID after every slot, so the boss
                // allocated next takes the next lower one.
                m_nNewMobID = nIdentify;
            }
            if (nIdentify >= 0)
            {
                Debug.Log("ERROR !!!!!!!!  No n_MOB_BORN  !!!!!!!!!");
                return false;
            }

            return true;
        }

        private void SetBornArea(CMob NewEnemy, int nBorn, MOB_JOYIN MobJoin)
        {
            // Sets how a mob enters from its born number. Outside borns 7 to 12 give JoinType 2
            // and a wait from the join row or the scene's n_MOVE_TIME, which may be 0. Jump borns
            // 13 to 18 give JoinType 1 and a wait from the join row, raised to at least 1. Any
            // other born leaves JoinType and the wait untouched.
            if (NewEnemy == null)
            {
                return;
            }

            switch (nBorn)
            {
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                    NewEnemy.JoinType = 2;
                    if (MobJoin != null)
                    {
                        NewEnemy.m_nWaitBornSec = MobJoin.n_MOVE_TIME;
                    }
                    else
                    {
                        NewEnemy.m_nWaitBornSec = m_ConstScene.n_MOVE_TIME;
                    }

                    break;
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                    NewEnemy.JoinType = 1;
                    if (MobJoin != null)
                    {
                        NewEnemy.m_nWaitBornSec = MobJoin.n_MOVE_TIME;
                    }
                    if (NewEnemy.m_nWaitBornSec <= 0)
                    {
                        NewEnemy.m_nWaitBornSec = 1;
                    }

                    break;

            }

            NewEnemy.BornArea = nBorn;
        }

        private void LoadBossData(DataRow SceneDataRow, CBoss Boss)
        {
            // Prepares a boss in one of two ways. A boss that escaped earlier gets its saved
            // state, entry type 0 and a random free inside born. Otherwise its escape rules are
            // read from the scene row, the entry type is applied to its position, and assist stats
            // override the table ones. Both paths set m_bWaitBossCutIn and store the boss in
            // SaveDataMgr.m_Boss.
            if (SceneDataRow == null)
            {
                return;
            }
            if (Boss == null)
            {
                return;
            }

            m_bWaitBossCutIn = true;
            // A saved boss with a positive m_nCurCondEsc is a returning escaped boss; LoadData
            // copies its saved data into the new boss object.
            if (ModuleBase<SaveDataMgr>.Instance.m_Boss != null &&
                ModuleBase<SaveDataMgr>.Instance.m_Boss.m_nCurCondEsc > 0)
            {
                ModuleBase<SaveDataMgr>.Instance.m_Boss.LoadData(Boss);
                m_ConstScene.n_BOSS_IN_TYPE = 0;

                Boss.m_nJoinType = 0;

                // Free inside borns are the scene slots holding 0 or less. Slots 5, 0, 3, 0, 0, 1
                // give the candidates 2, 4 and 5, which are shuffled and the first taken. With no
                // free slot, the saved born area is used.
                List<int> ListInside = new List<int>();
                for (int i = 0; i < m_ListBornInside.Count; i++)
                {
                    int nBornIndex = 0;
                    if (m_ListBornInside[i] <= 0)
                    {
                        nBornIndex = i + 1;
                    }
                    if (nBornIndex > 0)
                    {
                        ListInside.Add(nBornIndex);
                    }
                }
                int nBorn = ModuleBase<SaveDataMgr>.Instance.m_Boss.m_nBornArea;
                if (ListInside.Count > 0)
                {
                    ListExtension.Shuffle(ListInside);
                    nBorn = ListInside[0];                    
                }

                Boss.m_Attribute.m_vCurPos = new Vector3(
                    m_mapInitXY[nBorn].x,
                    m_mapInitXY[nBorn].y,
                    m_mapInitXY[nBorn].z);

                ModuleBase<SaveDataMgr>.Instance.m_Boss = Boss;
                return;
            }

            // Reads CBoss.m_nEscNum escape entries from columns numbered from 1; entry 1 uses
            // n_RUN1_TYPE, n_RUN1_VALUE1 to n_RUN1_VALUE3 and n_RUN1_METHOD.
            for (int i = 0; i < CBoss.m_nEscNum; i++)
            {
                int nIndex = i + 1;
                BossEscData ED = new BossEscData();
                ED.m_n_RUN_TYPE = ConstDataUtil.ParseCol<int>(
                    SceneDataRow, "n_RUN" + nIndex + "_TYPE");
                ED.m_n_RUN_VALUE1 = ConstDataUtil.ParseCol<int>(
                    SceneDataRow, "n_RUN" + nIndex + "_VALUE" + 1);
                ED.m_n_RUN_VALUE2 = ConstDataUtil.ParseCol<int>(
                    SceneDataRow, "n_RUN" + nIndex + "_VALUE" + 2);
                ED.m_n_RUN_VALUE3 = ConstDataUtil.ParseCol<int>(
                    SceneDataRow, "n_RUN" + nIndex + "_VALUE" + 3);
                ED.m_n_RUN_METHOD = ConstDataUtil.ParseCol<int>(
                    SceneDataRow, "n_RUN" + nIndex + "_METHOD");
                
                Boss.AddEscData(nIndex, ED);
            }

            // A boss of type 1, made at born 30, always uses entry type 2. Entry type 2 places the
            // boss at born 10, (60, 0, 0), and type 3 lifts it to y 40 above its born position.
            if (Boss.m_nBossType == 1)
            {
                m_ConstScene.n_BOSS_IN_TYPE = 2;
            }

            Boss.m_nJoinType = m_ConstScene.n_BOSS_IN_TYPE;
            if (m_ConstScene.n_BOSS_IN_TYPE == 2)
            {
                int nBorn = 10;
                Boss.m_Attribute.m_vCurPos = new Vector3(
                    m_mapInitXY[nBorn].x,
                    m_mapInitXY[nBorn].y,
                    m_mapInitXY[nBorn].z);
            }
            else if (m_ConstScene.n_BOSS_IN_TYPE == 3)
            {
                Vector3 vPos = Boss.m_Attribute.m_vCurPos;
                vPos.y = 40f;
                Boss.m_Attribute.m_vCurPos = vPos;
            }

            Boss.m_n_RUN_SING_TIME = m_ConstScene.n_RUN_SING_TIME;
            Boss.AddFxSet(FxSet.nRunEsc, m_ConstScene.n_FX_BOSS_RUN);
            //載入Assist_Boss數據
            if (ModuleBase<SaveDataMgr>.Instance.m_AssistInfo != null) 
            {
                // Assist battles replace the table HP, attack and defence with the assist info,
                // starting from its remaining HP.
                Boss.m_BaseData.n_MaxHP = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_nMaxHP;
                Boss.HP = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_nRemainHP;
                Boss.m_BaseData.n_ATK = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_nAtk;
                Boss.m_BaseData.n_DEF = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_nDef;
            }
            ModuleBase<SaveDataMgr>.Instance.m_Boss = Boss;
        }

        /// <summary>
        /// Per-batch asset loaders, created only in Living battles, keyed by team / ms_nConstBatch.
        /// While this is non-null, InitMob queues wave assets into the batch instead of
        /// m_ListPrefabPath, and Update loads each batch just before its waves.
        /// </summary>
        [HideInInspector]
        public Dictionary<int, BatchLoader> m_dicBatchMobLoader = null;

        private bool LoadMobJoinData()
        {
            // Builds the data for every later wave from the scene's s_MOB_JOYIN list. Each
            // MOB_JOYIN row becomes one team, numbered m_nAllJoin + 1, whose mobs are created
            // without joining. m_nAllJoin grows only for waves that were created. Returns true if
            // at least one wave was added.
            if (m_ConstScene == null)
            {
                return false;
            }

            if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.Living)
            {
                if (m_dicBatchMobLoader == null)
                {
                    m_dicBatchMobLoader = new Dictionary<int, BatchLoader>();
                }
                Debug.Log(String.Format("!!!!!! MobBatchLoader !!!!!! ms_nConstBatch = {0}", ms_nConstBatch));
            }

            //拆解字串 EX:2;3~4;11;12~13
            string sMobJoin = m_ConstScene.s_MOB_JOYIN;

            if (string.IsNullOrEmpty(sMobJoin))
            {
                return false;
            }

            // The example "2;3~4;11;12~13" expands to the rows 2, 3, 4, 11, 12 and 13. Non-numbers
            // and single values of 0 or less are dropped, and a range whose minimum exceeds its
            // maximum adds nothing.
            string[] aData = sMobJoin.Split(';');

            string sModelKey = "MOB_JOYIN";

            //初始比較值
            int nBeforeValue = m_nAllJoin;
            string[] a_sSplitSelect = aData;
            List<int> ListSelect = new List<int>();

            foreach (string LoadKey in a_sSplitSelect)
            {
                if (string.IsNullOrEmpty(LoadKey))
                {
                    continue;
                }
                //進一步處理區域，將'~值取出
                string[] aIntValue = LoadKey.Split('~');
                int nStyleCount = aIntValue.GetLength(0);
                if (nStyleCount <= 0)
                {
                    continue;
                }
                if (nStyleCount == 1)
                {
                    if (string.IsNullOrEmpty(aIntValue[0]))
                    {
                        continue;
                    }
                    int nValue = 0;
                    bool bOK = int.TryParse(aIntValue[0], out nValue);
                    if (bOK == false)
                    {
                        continue;
                    }

                    if (nValue > 0)
                    {
                        ListSelect.Add(nValue);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(aIntValue[0]))
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(aIntValue[1]))
                    {
                        continue;
                    }

                    int nMin = 0;
                    int nMax = 0;

                    bool bOK = int.TryParse(aIntValue[0], out nMin);
                    if (bOK == false)
                    {
                        continue;
                    }
                    bOK = int.TryParse(aIntValue[1], out nMax);
                    if (bOK == false)
                    {
                        continue;
                    }
                    for (int i = nMin; i <= nMax; i++)
                    {
                        ListSelect.Add(i);
                    }
                }
            }

            //基礎資料處理
            for (int i = 0; i < ListSelect.Count; i++)
            {
                int nMob_Joyin = ListSelect[i];
                if (nMob_Joyin <= 0)
                {
                    continue;
                }

                // Rows are looked up by number in the MOB_JOYIN table. Missing rows and rows with
                // no mobs are skipped without using up a team number.
                MOB_JOYIN MobJoin = ConstDataReader.Instance.GetRow<MOB_JOYIN>(sModelKey, nMob_Joyin);
                if (MobJoin == null)
                {
                    continue;
                }

                //出現的角色人數
                int MOB_NUM = MobJoin.n_MOB_NUM;
                if (MOB_NUM <= 0)
                {
                    continue;
                }

                int nNewTeam = m_nAllJoin + 1;
                if (nNewTeam < 0)
                {
                    continue;
                }

                //jump or outside
                List<int> ListMobBorn = null;
                // Join type 1 draws on the jump borns, shuffled in place for this wave; join type
                // 2 uses the outside borns in fixed order.
                int n_JOYIN_TYPE = MobJoin.n_JOYIN_TYPE;
                if (n_JOYIN_TYPE == 1)
                {
                    ListMobBorn = m_ListBornJump;
                    ListExtension.Shuffle(ListMobBorn);
                }
                else if (n_JOYIN_TYPE == 2)
                {
                    ListMobBorn = m_ListBornOutside;                    
                }

                List<MOB_JOYIN> ListMobJoin = new List<MOB_JOYIN>();
                ListMobJoin.Add(MobJoin);
                // IDs continue below m_nNewMobID, and bJoin false keeps these mobs out of
                // m_CreaturePool until their wave is added.
                bool bOK = CreateMobByBornArea(m_nNewMobID, MOB_NUM, ListMobJoin, ListMobBorn, nNewTeam, false);
                if (bOK)
                {
                    m_nAllJoin += 1;
                }
            }

            if (m_nAllJoin <= nBeforeValue)
            {
                return false;
            }

            return true;
        }

        public bool LoadMobSudden()
        {
            // Creates the sudden boss from sudden data 1, whose n_VALUE_1 is the mob ID, at born
            // 30, (50, 0, 0). Born 30 makes InitMob treat it as a boss of type 1 unless
            // SaveDataMgr supplies a boss ID. Returns true only if InitMob succeeded.
            SUDDEN EventBossBird = ModuleBase<SaveDataMgr>.Instance.GetSuddenData(1);
            if (EventBossBird == null)
            {
                return false;
            }
            int nNewBossID = EventBossBird.n_VALUE_1;
            if (nNewBossID <= 0)
            {
                return false;
            }

            long nNewSeqID = m_nNewMobID - 1;
            bool bCreate = InitMob(nNewSeqID, nNewBossID, true, 0, 30, null);
            if (bCreate)
            {
                m_nNewMobID = nNewSeqID;
            }
            else
            {
                Debug.Log(string.Format("ERROR !!!!!!!!  LoadMobSudden({0}) Born({1})  !!!!!!!!!", nNewBossID, 30));
                return false;
            }

            return true;
        }

        public bool LoadAssistBoss()
        {
            // Sets the scene's boss fields from the assist info, as LoadAwake does, and creates
            // that boss at born 40, (50, 0, 0), with the next lower mob ID.
            if (ModuleBase<SaveDataMgr>.Instance.m_AssistInfo == null)
            {
                return false;
            }
            if (m_ConstScene == null)
            {
                return false;
            }
            m_ConstScene.n_BOSS_ID = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_nBossID;
            m_ConstScene.n_BOSS_IN_TYPE = 2;
            m_ConstScene.n_VALUE = 10;
            long nNewSeqID = m_nNewMobID - 1;
            bool bCreate = InitMob(nNewSeqID, m_ConstScene.n_BOSS_ID, true, 0, 40, null);
            if (bCreate)
            {
                m_nNewMobID = nNewSeqID;
            }
            else
            {
                Debug.Log(string.Format("ERROR !!!!!!!!  LoadAssistBoss({0}) Born({1})  !!!!!!!!!", m_ConstScene.n_BOSS_ID, 40));
                return false;
            }

            return true;
        }

        public int AddBuff(
            Creature.CCreature UseCre,
            SKILL_DATA SkillData,
            ActorCommandType ActorCmdType,
            ActorAtkCommand AtkCmd = null,
            long nTrgActorID = 0
            )
        {
            // Returns the buff set's result, or 0 without a creature or skill.
            if (UseCre == null)
            {
                return 0;
            }
            if (SkillData == null)
            {
                return 0;
            }

            int nAB = UseCre.m_BuffSet.Add(UseCre.ID, SkillData, ActorCmdType, AtkCmd, nTrgActorID);
            return nAB;
        }

        public static T GetComponent<T>(string sName) where T : Component
        {
            // Finds a scene object by name with GameObject.Find, which only sees active objects,
            // and returns its T component or null.
            T FoundCom = null;
            if (string.IsNullOrEmpty(sName))
            {
                return FoundCom;
            }
            GameObject FoundObj = GameObject.Find(sName);
            if (FoundObj == null)
            {
                return FoundCom;
            }
            FoundCom = FoundObj.GetComponent<T>();
            return FoundCom;
        }

        //檢查位置附近是否已有其他靜止角色
        public static bool CheckDoublePic(Vector3 MyPos, float fR, long nMyID, out long GetID)
        {
            // Walks the static pool and returns the first other creature that is not moving, not
            // dead, has a behaviour and is closer than fR. Distances are compared squared: with fR
            // 2 and a creature 1.5 away, 2.25 < 4 and that creature's ID is returned.
            foreach (KeyValuePair<long, Creature.CCreature> KV in DnmAIStateMachine.m_CreaturePool)
            {
                if (KV.Value == null)
                {
                    continue;
                }
                Creature.CCreature Cre = KV.Value;
                long nID = Cre.m_Attribute.m_nIdentify;
                if (nID == nMyID)
                {
                    continue;
                }
                DnmAIStateMachine FoundAI = Singleton<DnmAIModule>.Instance.GetAIMachine(nID);
                if (FoundAI == null)
                {
                    continue;
                }
                if (FoundAI.m_Behaviour == null)
                {
                    continue;
                }
                if (FoundAI.IsMoving)
                {
                    continue;
                }
                if (Cre.IsDead())
                {
                    continue;
                }
                float fSqrDis = Vector3.SqrMagnitude(FoundAI.CurPos - MyPos);
                float fSqrR = fR;
                fSqrR *= fSqrR;
                if (fSqrR > fSqrDis)
                {
                    GetID = nID;
                    return true;
                }
            }
            GetID = 0;
            return false;
        }

        public static List<Rect> GetAllRectInScene()
        {
            // One 100 by 100 rectangle per living, joined creature with a machine, its left and
            // top set 100 below the creature's X and Y. A creature at (30, 20) gives the rectangle
            // from (-70, -80) to (30, 20).
            List<Rect> ListRect = new List<Rect>();
            foreach (KeyValuePair<long, Creature.CCreature> KV in DnmAIStateMachine.m_CreaturePool)
            {
                if (KV.Value == null)
                {
                    continue;
                }
                Creature.CCreature Cre = KV.Value;
                if (Cre.IsDead())
                {
                    continue;
                }
                if (Cre.JoinGame == false)
                {
                    continue;
                }
                DnmAIStateMachine FoundAI = Singleton<DnmAIModule>.Instance.GetAIMachine(Cre.ID);
                if (FoundAI == null)
                {
                    continue;
                }
                float fLeft = FoundAI.CurPosX - 100f;
                float fTop = FoundAI.CurPosY - 100f;
                Rect CreRect = new Rect(fLeft, fTop, 100f, 100f);
                ListRect.Add(CreRect);
            }
            return ListRect;
        }

        //開關角色的碰撞，nRoleType <= 0 時只處理敵方
        public static void EnableCollider(bool bON, int nRoleType = 0)
        {
            // With a positive mask, every key passes the first test; mobs count as role 0 and are
            // skipped, and other creatures need a role bit in common with the mask, so mask 15
            // matches roles 1, 2, 4 and 8. Switching off skips weak creatures, whose colliders
            // stay as they are.
            foreach (KeyValuePair<long, Creature.CCreature> KV in DnmAIStateMachine.m_CreaturePool)
            {
                if (nRoleType <= 0 && KV.Key >= 0)
                {
                    continue;
                }
                if (KV.Value == null)
                {
                    continue;
                }
                Creature.CCreature Cre = KV.Value;
                if (Cre.IsDead())
                {
                    continue;
                }
                if (Cre.JoinGame == false)
                {
                    continue;
                }
                if (nRoleType > 0)
                {
                    int nCreRole = Cre.RoleType;
                    if (Cre is CMob)
                    {
                        nCreRole = 0;
                    }
                    int nMatch = nCreRole & nRoleType;
                    if (nMatch <= 0)
                    {
                        continue;
                    }
                }
                DnmAIStateMachine FoundAI = Singleton<DnmAIModule>.Instance.GetAIMachine(Cre.ID);
                if (FoundAI == null)
                {
                    continue;
                }
                if (FoundAI.m_Behaviour == null)
                {
                    continue;
                }
                if (bON == false && Cre.IsWeak())
                {
                    continue;
                }
                // The capsule is searched from the actor object up through its parents.
                CapsuleCollider Capsule = NGUITools.FindInParents<CapsuleCollider>(FoundAI.m_ActorObj);
                if (Capsule != null)
                {
                    Capsule.enabled = bON;
                }
            }
        }

        public static void EnableCreatureCollider(long nID, bool bON)
        {
            // Single-creature form of EnableCollider, with the same rule that a weak creature's
            // collider is never switched off.
            DnmAIStateMachine FoundAI = Singleton<DnmAIModule>.Instance.GetAIMachine(nID);
            if (FoundAI == null)
            {
                return;
            }
            if (FoundAI.m_Behaviour == null)
            {
                return;
            }
            if (FoundAI.MyCreature == null)
            {
                return;
            }
            if (bON == false && FoundAI.MyCreature.IsWeak())
            {
                return;
            }
            CapsuleCollider Capsule = NGUITools.FindInParents<CapsuleCollider>(FoundAI.m_ActorObj);
            if (Capsule != null)
            {
                Capsule.enabled = bON;
            }
        }

        private void OnBattleDramaFinished()
        {
            // Clears the drama flag and m_bDoFinal, which lets Update's end branch run again while
            // the end timer is finished.
            m_bDramaShow = false;
            m_bDoFinal = false;
        }

        private void OnBattleDramaError()
        {
            // Same as OnBattleDramaFinished, plus a log line.
            m_bDramaShow = false;
            m_bDoFinal = false;
            Debug.Log("Battle Drama Error");
        }

        public bool UseItemOnActor(long actorID, SKILL_DATA skillData)
        {
            // Queues the item skill on the actor with itself as target and switches it to the
            // fight state. Returns false without a machine or creature, or when the creature
            // cannot use items.
            DnmAIStateMachine ActAI = GetAIMachine(actorID);
            if (ActAI == null)
            {
                return false;
            }
            if (ActAI.MyCreature == null)
            {
                return false;
            }
            if (ActAI.MyCreature.CanUseItem() == false)
            {
                return false;
            }
            ActAI.MyCreature.PrepareSkill = skillData;
            ActAI.TargetCreature = ActAI.MyCreature;
            SwitchState(actorID, DnmAISTATE.e_STATE_FIGHT);
            return true;
        }

        public bool UseSlotSkill(long actorID, SKILL_DATA skillData)
        {
            // Queues a slot skill without changing the target and switches to the fight state.
            // Returns false without a machine or skill.
            DnmAIStateMachine ActAI = GetAIMachine(actorID);
            if (ActAI == null)
            {
                return false;
            }
            if (skillData == null)
            {
                return false;
            }
            ActAI.MyCreature.PrepareSkill = skillData;
            SwitchState(actorID, DnmAISTATE.e_STATE_FIGHT);
            return true;
        }

        public void InitTestActor()
        {
            // Builds a test party without server data: card ID 200001 as index 2 at (-23, 0, -8),
            // the last party start slot, and card ID 200027 as supporter index 5 at the born 50
            // position, not joining.
            int nCardID = 200001;
            CardItem TestCard = CardItem.CreateCardItem(new DivinaMProtocol.Common.CardInfo()
            {
                m_iUniqueID = 2,
                m_iCardID = nCardID,
                m_iRare = 1
            }, BaseCard.eCardType.PLAYERCARD);
            InitActor(2, TestCard, new Vector3(-23f, 0f, -8f), true);

            int nSupportCardID = 200027;
            CardItem SupportCard = CardItem.CreateCardItem(new DivinaMProtocol.Common.CardInfo()
            {
                m_iUniqueID = 5,
                m_iCardID = nSupportCardID,
                m_iRare = 1
            }, BaseCard.eCardType.PLAYERCARD);
            InitActor(5, SupportCard, new Vector3(-50f, 0f, -5f), false);
            Config.EnableBattleMessageNotification = true;
        }

        public void InitTestPVPActor()
        {
            // Builds one test rival with index 1, so its ID is -1, at the first rival start
            // position.
            CardItem TestCard = CardItem.CreateCardItem(new DivinaMProtocol.Common.CardInfo()
            {
                m_iUniqueID = 500000,
                m_iCardID = 200005,
                m_iRare = 1
            }, BaseCard.eCardType.PLAYERCARD);
            InitPVPRival(1, TestCard, m_ListPVPRivalBorn[0], true);
        }

        private bool OpenDrama(BattleDramaType dramaType, Action callback)
        {
            // The opening uses the first drama ID and the ending the last, so a one-entry list
            // uses the same drama for both. Returns false when there is no drama, it was already
            // played or the popup failed, and the caller then runs the follow-up itself. True
            // means the drama UI holds the callback.
            List<int> ListDramaID = ModuleBase<SaveDataMgr>.Instance.BattleDramaIDList;
            if (ListDramaID != null && ListDramaID.Count > 0)
            {
                Time.timeScale = 1f;
                int nDramaFullID = 0;
                if (dramaType == BattleDramaType.Opening)
                {
                    nDramaFullID = ListDramaID[0];
                }
                else if (dramaType == BattleDramaType.Ending)
                {
                    int nLastIdx = 0;
                    if (ListDramaID.Count > 1)
                    {
                        nLastIdx = ListDramaID.Count - 1;
                    }
                    nDramaFullID = ListDramaID[nLastIdx];
                }

                if (nDramaFullID > 0)
                {
                    int nDramaID = ConstDataUtil.FullToHalf(nDramaFullID);
                    if (ModuleBase<DramaModule>.Instance.CheckDramaIsPlayed(nDramaID))
                    {
                        return false;
                    }

                    DramaShowData ShowData = new DramaShowData();
                    ShowData.dramaID = nDramaID;
                    ShowData.completeCallback = callback;
                    bool bPopup = Singleton<UIManager>.Instance.Popup(UIName.Drama, ShowData);
                    if (bPopup == false)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        //取得效果連結觸發的技能ID
        public List<int> GetLinkTrgSkillID(int nEffFullID, string sEff, string sValue, int nColCount)
        {
            // Finds skills triggered through an effect row. The row's table ID picks the effect
            // type to look for: 62 and 63 look for type 3, 64 for type 24, and any other table
            // returns null. With "n_EFFECT_DIRECT_{0}" and 2 columns, n_EFFECT_DIRECT_1 and _2 are
            // checked. A matching value is an ABILITY_TRIGGERED row whose positive
            // n_SKILL_TRIGGERED is collected.
            List<int> ListSkillID = new List<int>();
            if (nEffFullID <= 0)
            {
                return null;
            }
            if (string.IsNullOrEmpty(sEff) || string.IsNullOrEmpty(sValue))
            {
                return null;
            }
            DataRow EffRow = ConstDataUtil.GetRowData(nEffFullID);
            if (EffRow == null)
            {
                return null;
            }

            int nTrgType = 0;
            int nTableID = ConstDataUtil.GetTableID(nEffFullID);
            if (nTableID == 62)
            {
                nTrgType = 3;
            }
            else if (nTableID == 63)
            {
                nTrgType = 3;
            }
            else if (nTableID == 64)
            {
                nTrgType = 24;
            }
            if (nTrgType <= 0)
            {
                return null;
            }

            for (int i = 1; i <= nColCount; i++)
            {
                int nEffType = ConstDataUtil.ParseCol<int>(EffRow, string.Format(sEff, i));
                if (nEffType != nTrgType)
                {
                    continue;
                }
                int nValue = ConstDataUtil.ParseCol<int>(EffRow, string.Format(sValue, i));
                if (nValue <= 0)
                {
                    continue;
                }
                ABILITY_TRIGGERED TrgData = ConstDataUtil.GetRowData<ABILITY_TRIGGERED>(nValue);
                if (TrgData == null)
                {
                    continue;
                }
                if (TrgData.n_SKILL_TRIGGERED <= 0)
                {
                    continue;
                }
                ListSkillID.Add(TrgData.n_SKILL_TRIGGERED);
            }
            return ListSkillID;
        }

        public List<int> GetExtraSkillList(Creature.CCreature GetCre)
        {
            // Adds, for each cached skill, the skills triggered by its direct, over-time and buff
            // effects. The over-time effect is read with the direct column names, and buff effects
            // have five columns. Only one level is followed, so skills found here are not searched
            // again. Callers append the result to the cache list so those skills' assets load too.
            if (GetCre == null)
            {
                return null;
            }
            if (GetCre.m_Attribute == null || GetCre.m_Attribute.m_listCacheSkillID == null)
            {
                return null;
            }

            List<int> ListExtra = new List<int>();
            for (int i = 0; i < GetCre.m_Attribute.m_listCacheSkillID.Count; i++)
            {
                int nSkillID = GetCre.m_Attribute.m_listCacheSkillID[i];
                if (nSkillID <= 0)
                {
                    continue;
                }
                SKILL_DATA SkillData = LoadSkillData(nSkillID);
                if (SkillData == null)
                {
                    continue;
                }
                List<int> ListDirect = GetLinkTrgSkillID(SkillData.n_EFFECT_DIRECT, "n_EFFECT_DIRECT_{0}", "n_EFFECT_VALUE_Y_{0}", 2);
                if (ListDirect != null && ListDirect.Count > 0)
                {
                    ListExtra.AddRange(ListDirect);
                }
                List<int> ListOverTime = GetLinkTrgSkillID(SkillData.n_EFFECT_OVERTIME, "n_EFFECT_DIRECT_{0}", "n_EFFECT_VALUE_Y_{0}", 2);
                if (ListOverTime != null && ListOverTime.Count > 0)
                {
                    ListExtra.AddRange(ListOverTime);
                }
                List<int> ListBuff = GetLinkTrgSkillID(SkillData.n_EFFECT_BUFF, "n_EFFECT_BUFF{0}", "n_VALUE_{0}", 5);
                if (ListBuff != null && ListBuff.Count > 0)
                {
                    ListExtra.AddRange(ListBuff);
                }
            }
            return ListExtra;
        }

        //取得效果召喚的角色ID
        public List<int> GetEffCallCreID(int nEffFullID, string sEff, string sValue, int nColCount)
        {
            // Collects the positive values of every column whose effect type is 6 in the effect
            // row. Callers use them as creature full IDs to load summoned models.
            List<int> ListCreID = new List<int>();
            if (nEffFullID <= 0)
            {
                return null;
            }
            if (string.IsNullOrEmpty(sEff) || string.IsNullOrEmpty(sValue))
            {
                return null;
            }
            DataRow EffRow = ConstDataUtil.GetRowData(nEffFullID);
            if (EffRow == null)
            {
                return null;
            }

            int nCallType = 6;
            for (int i = 1; i <= nColCount; i++)
            {
                int nEffType = ConstDataUtil.ParseCol<int>(EffRow, string.Format(sEff, i));
                if (nEffType != nCallType)
                {
                    continue;
                }
                int nValue = ConstDataUtil.ParseCol<int>(EffRow, string.Format(sValue, i));
                if (nValue <= 0)
                {
                    continue;
                }
                ListCreID.Add(nValue);
            }
            return ListCreID;
        }

        public List<int> GetExtraCreID(List<int> ListSkill)
        {
            // Summoned creature IDs from the direct and over-time effects of each listed skill;
            // buff effects are not read here. Skill IDs of 0 or less yield no skill data and are
            // skipped.
            if (ListSkill == null)
            {
                return null;
            }

            List<int> ListCreID = new List<int>();
            for (int i = 0; i < ListSkill.Count; i++)
            {
                int nSkillID = ListSkill[i];
                SKILL_DATA SkillData = LoadSkillData(nSkillID);
                if (SkillData == null)
                {
                    continue;
                }
                List<int> ListDirect = GetEffCallCreID(SkillData.n_EFFECT_DIRECT, "n_EFFECT_DIRECT_{0}", "n_EFFECT_VALUE_Y_{0}", 2);
                if (ListDirect != null && ListDirect.Count > 0)
                {
                    ListCreID.AddRange(ListDirect);
                }
                List<int> ListOverTime = GetEffCallCreID(SkillData.n_EFFECT_OVERTIME, "n_EFFECT_DIRECT_{0}", "n_EFFECT_VALUE_Y_{0}", 2);
                if (ListOverTime != null && ListOverTime.Count > 0)
                {
                    ListCreID.AddRange(ListOverTime);
                }
            }
            return ListCreID;
        }

        //預載技能特效
        public virtual void PreLoadSkillFx()
        {
            // Called by BattleSceneLoader once the scene is loaded. It adds the performance assets
            // of every cached skill of the creatures built so far, the pre-cache skills and the
            // scene effects to m_ListPrefabPath, then starts the loader; OnCompletePrefab
            // continues when it finishes. The memory figures before and after are only logged.
            Debug.Log("PreLoadSkillFx Start................");
            int nRuntimeSize = Profiler.GetRuntimeMemorySize(Singleton<ObjectPoolManager>.Instance);
            uint nHeapSize = Profiler.GetMonoHeapSize();
            uint nUsedSize = Profiler.GetMonoUsedSize();
            Debug.Log(string.Format("Begin GetRuntimeMemorySize = {0}, RunTime = {1}, Used = {2}", nRuntimeSize, nHeapSize, nUsedSize));

            List<Creature.CCreature> ListCre = m_ListInitCre;
            if (ListCre == null)
            {
                ListCre = new List<Creature.CCreature>();
            }

            for (int i = 0; i < ListCre.Count; i++)
            {
                Creature.CCreature Cre = ListCre[i];
                if (Cre == null)
                {
                    continue;
                }
                if (Cre.m_Attribute == null)
                {
                    continue;
                }
                if (Cre.m_Attribute.m_listCacheSkillID == null)
                {
                    continue;
                }
                // With ms_nSkipSkillRes set, mobs not in play at start contribute no skill assets
                // here.
                if (ms_nSkipSkillRes > 0 && Cre.ID < 0 && Cre.JoinGame == false)
                {
                    continue;
                }
                for (int j = 0; j < Cre.m_Attribute.m_listCacheSkillID.Count; j++)
                {
                    int nSkillID = Cre.m_Attribute.m_listCacheSkillID[j];
                    if (nSkillID <= 0)
                    {
                        continue;
                    }
                    // Each skill with a performance row adds twelve paths: ten effects and two
                    // sounds.
                    GetPerformanceList(nSkillID, m_ListPrefabPath);
                }
            }

            for (int i = 0; i < m_ListPreCacheSkID.Count; i++)
            {
                int nSkillID = m_ListPreCacheSkID[i];
                if (nSkillID <= 0)
                {
                    continue;
                }
                GetPerformanceList(nSkillID, m_ListPrefabPath);
            }

            if (BattleSceneLoader.ListSceneFx != null)
            {
                int nCnt = BattleSceneLoader.ListSceneFx.Count;
                for (int i = 0; i < nCnt; i++)
                {
                    string sFxName = BattleSceneLoader.ListSceneFx[i];
                    if (string.IsNullOrEmpty(sFxName))
                    {
                        continue;
                    }
                    // Scene effects load from SceneFX and are looked up by name later in
                    // CreateSceneFx.
                    m_ListPrefabPath.Add(AssetHelper.GetAssetRes("SceneFX/", sFxName));
                }
            }

            AssetLoadPrefab(m_ListPrefabPath);

            uint nDiffSize = nUsedSize;
            nRuntimeSize = Profiler.GetRuntimeMemorySize(Singleton<ObjectPoolManager>.Instance);
            nHeapSize = Profiler.GetMonoHeapSize();
            nUsedSize = Profiler.GetMonoUsedSize();
            nDiffSize = nUsedSize - nDiffSize;
            Debug.Log(string.Format("End GetRuntimeMemorySize = {0}, RunTime = {1}, Used = {2}, Diff = {3}",
                nRuntimeSize, nHeapSize, nUsedSize, nDiffSize));
            Debug.Log("PreLoadSkillFx End................");
        }

        public virtual bool AssetLoadPrefab(List<string> ListResPath)
        {
            // Subscribes the three loader handlers and queues every non-empty path before
            // starting. OnCompletePrefab unsubscribes them, so each later load starts with none
            // attached. Returns false only when the shared loader is gone.
            if (m_PrefabLoader == null)
            {
                return false;
            }
            m_PrefabLoader.OnComplete += OnCompletePrefab;
            m_PrefabLoader.OnError += OnErrorPrefab;
            m_PrefabLoader.OnItemComplete += OnGetAssetToken;
            for (int i = 0; i < ListResPath.Count; i++)
            {
                string sPath = ListResPath[i];
                if (string.IsNullOrEmpty(sPath))
                {
                    continue;
                }
                m_PrefabLoader.AddRelativePath(sPath);
            }
            m_PrefabLoader.Start(5);
            return true;
        }

        public void OnGetAssetToken(string sPath, object GetContent)
        {
            // Stores each loaded asset in the object pool under its own name, which is how
            // CreateActor and the effect lookups find it. GameObjects, textures and atlases go in
            // by name, and audio clips by name plus ".Ado". Unnamed assets and other types are
            // ignored.
            if (GetContent == null)
            {
                return;
            }

            GameObject objPrefab = GetContent as GameObject;
            if (objPrefab != null)
            {
                if (string.IsNullOrEmpty(objPrefab.name))
                {
                    return;
                }
                Singleton<ObjectPoolManager>.Instance.AddPrefab(objPrefab.name, objPrefab);
                return;
            }

            Texture2D Tex = GetContent as Texture2D;
            if (Tex != null)
            {
                if (string.IsNullOrEmpty(Tex.name))
                {
                    return;
                }
                Singleton<ObjectPoolManager>.Instance.AddPrefab(Tex.name, Tex);
                return;
            }

            AudioClip Clip = GetContent as AudioClip;
            if (Clip != null)
            {
                string sClipName = Clip.name + ".Ado";
                Singleton<ObjectPoolManager>.Instance.AddPrefab(sClipName, Clip);
                return;
            }

            UIAtlas Atlas = GetContent as UIAtlas;
            if (Atlas != null)
            {
                if (string.IsNullOrEmpty(Atlas.name))
                {
                    return;
                }
                Singleton<ObjectPoolManager>.Instance.AddPrefab(Atlas.name, Atlas);
                return;
            }
        }

        //取得技能表現需要的資源路徑
        public static bool GetPerformanceList(int nFullSkID, List<string> ListResName)
        {
            // Reads the skill's n_FX column, looks up that PERFORMANCE row, and appends its ten
            // effect names under Effect/ and its two sound names under Sound/. Returns false,
            // adding nothing, when the skill or performance row is missing.
            if (nFullSkID <= 0)
            {
                return false;
            }
            DataRow SkillRow = ConstDataUtil.GetRowData(nFullSkID);
            if (SkillRow == null)
            {
                return false;
            }
            int nFxID = ConstDataUtil.ParseCol<int>(SkillRow, "n_FX");
            PERFORMANCE Perform = ConstDataReader.Instance.GetRowByFullID<PERFORMANCE>(nFxID);
            if (Perform == null)
            {
                return false;
            }

            string sDir = "Effect/";
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_HIT));
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_2NDHIT_FX));
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_CASTOUT_FX));
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_CASTLOOP_fx));
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_CONTINUOUS));
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_PROJECTILE));
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_TARGET_CASTLOOP));
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_TARGET_CASTOUT));
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_SWOOSH_NAME));
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_STATUS_FX));
            sDir = "Sound/";
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_CASTOUT_AUDIO));
            ListResName.Add(AssetHelper.GetAssetRes(sDir, Perform.s_HIT_AUDIO));
            return true;
        }

        public static bool CachePerformance(int nFullSkID)
        {
            // Uses the same fields as GetPerformanceList, but each asset is put straight into the
            // object pool through the resource manager instead of being queued. Sounds get the
            // ".Ado" suffix that OnGetAssetToken also uses.
            if (nFullSkID <= 0)
            {
                return false;
            }
            DataRow SkillRow = ConstDataUtil.GetRowData(nFullSkID);
            if (SkillRow == null)
            {
                return false;
            }
            int nFxID = ConstDataUtil.ParseCol<int>(SkillRow, "n_FX");
            PERFORMANCE Perform = ConstDataReader.Instance.GetRowByFullID<PERFORMANCE>(nFxID);
            if (Perform == null)
            {
                return false;
            }

            string sDir = "Effect/";
            ObjectPoolManager Pool = Singleton<ObjectPoolManager>.Instance;
            Pool.AddPrefabFromResMgr<GameObject>(Perform.s_HIT, sDir, string.Empty);
            Pool.AddPrefabFromResMgr<GameObject>(Perform.s_2NDHIT_FX, sDir, string.Empty);
            Pool.AddPrefabFromResMgr<GameObject>(Perform.s_CASTOUT_FX, sDir, string.Empty);
            Pool.AddPrefabFromResMgr<GameObject>(Perform.s_CASTLOOP_fx, sDir, string.Empty);
            Pool.AddPrefabFromResMgr<GameObject>(Perform.s_CONTINUOUS, sDir, string.Empty);
            Pool.AddPrefabFromResMgr<GameObject>(Perform.s_PROJECTILE, sDir, string.Empty);
            Pool.AddPrefabFromResMgr<GameObject>(Perform.s_TARGET_CASTLOOP, sDir, string.Empty);
            Pool.AddPrefabFromResMgr<GameObject>(Perform.s_TARGET_CASTOUT, sDir, string.Empty);
            Pool.AddPrefabFromResMgr<GameObject>(Perform.s_SWOOSH_NAME, sDir, string.Empty);
            Pool.AddPrefabFromResMgr<GameObject>(Perform.s_STATUS_FX, sDir, string.Empty);
            sDir = "Sound/";
            Pool.AddPrefabFromResMgr<AudioClip>(Perform.s_CASTOUT_AUDIO, sDir, ".Ado");
            Pool.AddPrefabFromResMgr<AudioClip>(Perform.s_HIT_AUDIO, sDir, ".Ado");
            return true;
        }

        //Funcation：將怪獸池的成員實體化
        public bool InitMob(long nID, int nFullID, bool bJoinGame, int nTeam, int nBorn, MOB_JOYIN MobJoin)
        {
            // Builds one mob or boss from its MOB_DATA row at a born position and queues its
            // assets. It decides boss status, fills stats, skills and passives, and sets entry
            // timing, then registers the mob in the pool when joining, in m_dicJoinMob,
            // SaveDataMgr and m_ListInitCre, and adds it to the enemy count. Returns false on a
            // bad ID, missing row, unknown born for a joining mob, or an ID already pooled.
            if (nFullID <= 0)
            {
                return false;
            }

            bool IsBoss = false;
            // With a boss supplied by SaveDataMgr, only that mob ID is a boss. Otherwise the
            // scene's boss ID, or any mob at born 30, is one.
            if (ModuleBase<SaveDataMgr>.Instance.GetBossID() > 0)
            {
                //BOSS由BossRoad設定
                if (nFullID == ModuleBase<SaveDataMgr>.Instance.GetBossID())
                {
                    IsBoss = true;
                }
            }
            else
            {
                //BOSS由場景ID與入場次序決定
                IsBoss = nFullID == m_ConstScene.n_BOSS_ID ? true : false;
                if (nBorn == 30) { IsBoss = true; }
            }
            CMob NewMob = IsBoss ? new CBoss() : new CMob();
            
            MOB_DATA MobData = LoadMobData(nFullID);
            if (MobData == null)
            {
                Debug.Log(string.Format("Error: Load MobData({0})", nFullID));
                return false;
            }
            // Joining mobs need a known born number, since the position is read from m_mapInitXY
            // just below.
            if (bJoinGame && m_mapInitXY.ContainsKey(nBorn) == false)
            {
                return false;
            }

            NewMob.m_ConstData = MobData;

            NewMob.m_Attribute.m_nIdentify = nID;
            NewMob.m_Attribute.m_nIndex = (int)nID;            
            NewMob.m_Attribute.m_nLevel = MobData.n_LEVEL;
            NewMob.m_Attribute.m_nHP = NewMob.m_ConstData.n_HP;
            NewMob.m_BaseData.n_MaxHP = NewMob.m_ConstData.n_HP;
            NewMob.m_Avatar.m_nFullID = nFullID;
            NewMob.m_Avatar.m_sAtlasName = MobData.s_MODEL;
            NewMob.m_Attribute.m_vCurPos = new Vector3(
                m_mapInitXY[nBorn].x,
                m_mapInitXY[nBorn].y,
                m_mapInitXY[nBorn].z);
            NewMob.m_Avatar.m_nWeaponID = MobData.n_DF_WEAPON;
            NewMob.m_Avatar.m_nGender = MobData.n_GENDER;
            // A texture index of 0 or more gives grade index + 1; otherwise the grade is 1.
            if (NewMob.m_ConstData.n_TEXTURES >= 0)
            {
                NewMob.m_Avatar.m_nGrade = NewMob.m_ConstData.n_TEXTURES + 1;
            }
            else
            {
                NewMob.m_Avatar.m_nGrade = 1;
            }
            // The default weapon's skill replaces the normal attack when present. Its equip effect
            // is kept as a passive only when its table ID is 3.
            SKILL_DATA DefaultWeapon = null;
            if (MobData.n_DF_WEAPON > 0)
            {
                ITEM_DATA WeaponData = ConstDataReader.Instance.GetRowByFullID<ITEM_DATA>(MobData.n_DF_WEAPON);
                if (WeaponData != null)
                {
                    DefaultWeapon = LoadSkillData(WeaponData.n_SKILL_ID);
                    int nSkillBase = ConstDataUtil.GetTableID(WeaponData.n_EQUIP_EFFECT);//是被動技能的BasicID
                    if (nSkillBase == 3)
                    {
                        NewMob.PassiveSkillList.Add(WeaponData.n_EQUIP_EFFECT);
                        NewMob.m_Attribute.m_listCacheSkillID.Add(WeaponData.n_EQUIP_EFFECT);
                    }
                }
            }
            if (DefaultWeapon == null)
            {
                DefaultWeapon = LoadSkillData(MobData.n_NORMAL_ATK);
            }
            NewMob.m_Attribute.m_NormalAtk = DefaultWeapon;

            NewMob.m_Attribute.m_listSkillData.Add(LoadSkillData(MobData.n_SKILL_1));
            NewMob.m_Attribute.m_listSkillData.Add(LoadSkillData(MobData.n_SKILL_2));
            NewMob.m_Attribute.m_listSkillData.Add(LoadSkillData(MobData.n_SKILL_3));


            // Cached skill IDs include the raw normal attack, the three skills and every skill on
            // the AI change chain, so all their effects preload.
            NewMob.m_Attribute.m_listCacheSkillID.Add(MobData.n_NORMAL_ATK);
            NewMob.m_Attribute.m_listCacheSkillID.Add(MobData.n_SKILL_1);
            NewMob.m_Attribute.m_listCacheSkillID.Add(MobData.n_SKILL_2);
            NewMob.m_Attribute.m_listCacheSkillID.Add(MobData.n_SKILL_3);


            List<int> listAIChangeID = GetAIChangeSkill(NewMob.AIChange);
            if (listAIChangeID != null && listAIChangeID.Count > 0)
            {
                for (int i = 0; i < listAIChangeID.Count; i++)
                {
                    int nChangeSkID = listAIChangeID[i];
                    if (nChangeSkID <= 0)
                    {
                        continue;
                    }
                    NewMob.m_Attribute.m_listCacheSkillID.Add(nChangeSkID);
                }
            }

            int nNormalAtk = 0;
            if (NewMob.m_Attribute.m_NormalAtk != null)
            {
                nNormalAtk = NewMob.m_Attribute.m_NormalAtk.n_MODIFY_RANGE;
            }
            NewMob.m_Attribute.m_nAtkDistance = nNormalAtk;

            // The hate list is tagged with the mob's own ID.
            NewMob.m_Attribute.m_ListHate.m_OwnerID = nID;

            if (m_fModelBaseScale <= 0)
            {
                m_fModelBaseScale = 1f;
            }
            NewMob.m_BaseData.f_SPEED = NewMob.m_ConstData.n_SPEED * 0.01f;
            NewMob.m_BaseData.n_ROLE_TYPE = NewMob.m_ConstData.n_ROLE_TYPE;
            NewMob.m_BaseData.n_MAGICAREA = NewMob.m_ConstData.n_MAGICAREA;
            NewMob.m_BaseData.n_WEAK = NewMob.m_ConstData.n_WEAK;
            NewMob.m_BaseData.n_ATK = NewMob.m_ConstData.n_ATK;
            NewMob.m_BaseData.n_DEF = NewMob.m_ConstData.n_DEF;
            NewMob.m_BaseData.n_CRI = NewMob.m_ConstData.n_CRI;
            NewMob.m_BaseData.n_CRI_PROPORTION = NewMob.m_ConstData.n_CRI_PROPORTION;
            NewMob.m_BaseData.n_ANTICRTHIT = NewMob.m_ConstData.n_ANTICRTHIT;
            NewMob.m_BaseData.n_HITRATE = NewMob.m_ConstData.n_HITRATE;
            NewMob.m_BaseData.n_DODGE = NewMob.m_ConstData.n_DODGE;
            // Same scaling as for actors: n_MODEL_RATE 150 at base 1 gives 1.5.
            NewMob.m_BaseData.f_MODEL_RATE = NewMob.m_ConstData.n_MODEL_RATE * 0.01f * m_fModelBaseScale;
            NewMob.m_BaseData.f_ACT_SPEED = 1f;
            NewMob.m_DropAttr.m_nDropCardNumber = 0;
            NewMob.m_DropAttr.m_nDropItemNumber = 0;
            // A mob from a join row carries that row's n_SERVIVE_NUM as its drop points.
            if (MobJoin != null)
            {
                NewMob.DropPoint = MobJoin.n_SERVIVE_NUM;
            }
            NewMob.Team = nTeam;
            NewMob.m_bBoss = IsBoss;
            //定義boss出現表演類型
            if (NewMob.m_bBoss)
            {
                // Boss type 1 marks a born 30 boss and type 2 an assist boss. LoadBossData may
                // move the boss and set its entry rules, and the ID and index are assigned again
                // afterwards.
                CBoss Boss = NewMob as CBoss;
                if (nBorn == 30)
                {
                    Boss.m_nBossType = 1;
                }else if(ModuleBase<SaveDataMgr>.Instance.m_AssistInfo != null)
                {
                    Boss.m_nBossType = 2;
                }
                LoadBossData(m_SceneDataRow, Boss);
                Singleton<BattleUIController>.Instance.ShowBossEscape(false);
                NewMob.ID = nID;
                NewMob.m_Attribute.m_nIndex = (int)nID;

            }

            List<int> listExSkillID = GetExtraSkillList(NewMob);
            if (listExSkillID != null && listExSkillID.Count > 0)
            {
                NewMob.m_Attribute.m_listCacheSkillID.AddRange(listExSkillID);
            }

            SetBornArea(NewMob, nBorn, MobJoin);
            // The name row key is 50200000 plus the mob's n_ID, so n_ID 15 gives 50200015.
            int nNameKeyID = 50200000 + MobData.n_ID;
            MOB_NAME MobName = ConstDataUtil.GetRowData<MOB_NAME>(nNameKeyID);
            if (MobName != null)
            {
                NewMob.m_Attribute.m_sName = MobName.s_NAME;
            }

            bool bLoadAlone = false;
            if (m_dicBatchMobLoader != null)
            {
                bLoadAlone = true;
            }

            // In Living battles assets go to the wave's batch loader, team / ms_nConstBatch, so
            // team 5 with 2 goes to batch 2. Otherwise they go to the main load list.
            if (bLoadAlone)
            {
                BatchLoader MobBatchLoader = null;
                int nBatchNumber = nTeam / ms_nConstBatch;
                if (!m_dicBatchMobLoader.TryGetValue(nBatchNumber, out MobBatchLoader) || MobBatchLoader == null)
                {
                    MobBatchLoader = new BatchLoader();
                    m_dicBatchMobLoader.Add(nBatchNumber, MobBatchLoader);
                    Debug.Log(String.Format("Add--------------------m_dicBatchMobLoader[{0}] = nTeam({1}) / ms_nConstBatch({2})",
                        nBatchNumber, nTeam, ms_nConstBatch));
                }

                MobBatchLoader.AddEnemyPath(nFullID);
                List<int> listExtraID = GetExtraCreID(NewMob.m_Attribute.m_listCacheSkillID);
                if (listExtraID != null)
                {
                    for (int i = 0; i < listExtraID.Count; i++)
                    {
                        int nExtraCreFullID = listExtraID[i];

                        //召喚角色添加Load Asset
                        AddExtraModelRes(nExtraCreFullID, MobBatchLoader.m_ListPrefabPath);
                    }
                }
            }
            else
            {
                AddExtraModelRes(nFullID, m_ListPrefabPath);
                List<int> listExtraID = GetExtraCreID(NewMob.m_Attribute.m_listCacheSkillID);
                if (listExtraID != null)
                {
                    for (int i = 0; i < listExtraID.Count; i++)
                    {
                        int nExtraCreFullID = listExtraID[i];

                        //召喚角色添加Load Asset
                        AddExtraModelRes(nExtraCreFullID, m_ListPrefabPath);
                    }
                }
            }

            // Only joining mobs enter the pool now; a duplicate ID returns false after its assets
            // were already queued.
            NewMob.JoinGame = bJoinGame;
            if (bJoinGame)
            {
                if (m_CreaturePool.ContainsKey(NewMob.ID))
                {
                    return false;
                }
                m_CreaturePool.Add(NewMob.ID, NewMob);
            }

            if (m_dicJoinMob.ContainsKey(nID) == false)
            {
                CJoinCreature JoinOne = new CJoinCreature();
                JoinOne.m_nID = nID;
                JoinOne.m_Creature = NewMob;
                JoinOne.m_bCreate = false;
                m_dicJoinMob.Add(nID, JoinOne);
            }

            // Negative IDs are also registered with SaveDataMgr.
            if (nID < 0)
            {
                ModuleBase<SaveDataMgr>.Instance.AddMob(nID, NewMob);                
            }           
            m_ListInitCre.Add(NewMob);
            m_EnemyNum += 1;
            
            // m_EnemyNum grows for every successful mob, joining or not, so every wave counts
            // toward the win condition from the start.
            m_ListDebugMobID.Add(nID, NewMob.FullID);
            return true;
        }

        public static void AddExtraModelRes(int nCreFullID, List<string> ListResName)
        {
            if (ListResName == null)
            {
                return;
            }
            DataRow row = ConstDataReader.Instance.GetRowByFullID(nCreFullID);
            if (row == null)
            {
                return;
            }
            string sCreModel = row.Field<string>("s_MODEL");
            if (string.IsNullOrEmpty(sCreModel))
            {
                return;
            }
            string sFxMove = row.Field<string>("s_FX_MOVE");
            if (string.IsNullOrEmpty(sFxMove))
            {
                sFxMove = "NULL";
            }
            int nWeaponID = row.Field<int>("n_DF_WEAPON");
            int nSharpness = 0;
            int nTexture = 0;
            string sWeaponAtlas = string.Empty;

            ConstDataUtil.GetWeaponAvatarInfo(nWeaponID, ref sWeaponAtlas, ref nSharpness, ref nTexture);

            string objActor = AssetHelper.GetAssetRes("Actor/", sCreModel);

            if (ListResName.Contains(objActor) == false)
            {
                ListResName.Add(objActor);
            }

            if (ComMethod.StrIsNullCheck(sFxMove) == false) 
            {
                string objEffect = AssetHelper.GetAssetRes("Effect/", sFxMove);
                if (ListResName.Contains(objEffect) == false)
                {
                    ListResName.Add(objEffect);
                }
            }
            if (string.IsNullOrEmpty(sWeaponAtlas) == false)
            {
                string objWeapon = AssetHelper.GetAssetRes("Weapon/", sWeaponAtlas);
                if (ListResName.Contains(objWeapon) == false)
                {
                    ListResName.Add(objWeapon);
                }

                string objWpTexture = AssetHelper.GetAssetRes("WeaponTexture/", sWeaponAtlas +"_"+ nTexture);
                if (ListResName.Contains(objWpTexture) == false)
                {
                    ListResName.Add(objWpTexture);
                }
            }
            int nCreTexture = row.Field<int>("n_TEXTURES");
            for (int i = 0; i <= 3; i++)
            {
                string objActorTexture = string.Format("{0}/{0}_{1}", sCreModel, i);

                objActorTexture = AssetHelper.GetAssetRes("ActorTexture/", objActorTexture);
                if (ListResName.Contains(objActorTexture) == false)
                {
                    ListResName.Add(objActorTexture);
                }
            }
        }

        //取得基本資料表
        public MOB_DATA LoadMobData(int nFullID)
        {
            MOB_DATA Data = ConstDataReader.Instance.GetRowByFullID<MOB_DATA>(nFullID);

            if (Data == null)
            {
                return null;
            }
            return Data;
        }
        public CARD_DATA LoadCardData(int nFullID)
        {
            CARD_DATA Data = ConstDataReader.Instance.GetRowByFullID<CARD_DATA>(nFullID);

            if (Data == null)
            {
                return null;
            }
            return Data;
        }
        public static SKILL_DATA LoadSkillData(int nFullID)
        {
            if (nFullID <= 0)
            {
                return null;
            }
            SKILL_DATA Data = ConstDataReader.Instance.GetRowByFullID<SKILL_DATA>(nFullID);

            if (Data == null)
            {
                return null;
            }
            return Data;
        }

        void Update()
        {
            //還沒載好場景不作更新。
            if (m_bLoadStart == false)
            {
                return;
            }
            if (m_RunGameTimer.IsEnable())
            {
                m_fRunGameSec = m_RunGameTimer.GetTime();               
            }

            // 黑屏的時候禁止更新
            if (Singleton<BlackGoddessController>.Instance.IsBlacking)
            {
                return;
            }

            int nAII = m_dicAIMap.Count;
            foreach (KeyValuePair<long, DnmAIStateMachine> KV in m_dicAIMap)
            {
                if (m_nFightResult != FightResult.eUnknow && KV.Key <= 0)
                {
                    continue;
                }

                DnmAIStateMachine ActAI = KV.Value;
                if (ActAI == null)
                {
                    continue;
                }
                ActAI.OnNotifyUpdate();
                if (m_dicAIMap.Count > nAII)
                {
                    break;
                }
            }

            if (m_bLoading)
            {
                return;
            }

            if (m_fRunGameSec <= 0f)
            {
                return;
            }

            int nAlive = DnmAIStateMachine.GetAliveNum(14, true);

            //m_nAllJoin != 0 為陸戰隊模式，只要偵測到m_nAllJoin 就可以輪迴新波次的敵人
            if (nAlive <= 0 && m_nAllJoin > 0)
            {
                int nCurMobJoin = m_nCurMobJoin + 1;

                int nCntBatch = nCurMobJoin / ms_nConstBatch;

                if (m_dicBatchMobLoader != null)
                {                    
                    if (nCurMobJoin % ms_nConstBatch == 0)
                    {
                        //step 1: 清除已戰鬥組的敵人資料
                        if (nCntBatch > 0 && nCntBatch < m_dicBatchMobLoader.Count)
                        {
                            BatchLoader NowBatch = m_dicBatchMobLoader[nCntBatch];
                            if (NowBatch.IsRunning == false && NowBatch.m_bPreLoadEnd == false)
                            {
                                Invoke("OnClearBatch", 5f);
                                int nBeforeBatch = nCntBatch - 1;
                                if (m_dicBatchMobLoader.ContainsKey(nBeforeBatch))
                                {
                                    BatchLoader BeforeBatch = m_dicBatchMobLoader[nBeforeBatch];
                                    if (BeforeBatch != null)
                                    {
                                        for (int i = 0; i < BeforeBatch.m_ListPrefabPath.Count; i++)
                                        {
                                            if (string.IsNullOrEmpty(BeforeBatch.m_ListPrefabPath[i]))
                                            {
                                                continue;
                                            }
                                            for (int j = 0; j < NowBatch.m_ListPrefabPath.Count; j++)
                                            {
                                                if (string.IsNullOrEmpty(NowBatch.m_ListPrefabPath[j]))
                                                {
                                                    continue;
                                                }
                                                if (BeforeBatch.m_ListPrefabPath[i] == NowBatch.m_ListPrefabPath[j])
                                                {
                                                    BeforeBatch.m_ListPrefabPath[i] = string.Empty;
                                                }
                                            }
                                        }
                                    }
                                }

                                NowBatch.AssetLoadPrefab(NowBatch.m_ListPrefabPath);
                            }

                            if (NowBatch.m_bPreLoadEnd == false)
                            {
                                return;
                            }
                        }
                        else if (nCntBatch >= m_dicBatchMobLoader.Count && m_EnemyNum > m_nDeadEnemy &&
                            m_ListDebugMobID != null && m_ListDebugMobID.Count > 0)
                        {
                            foreach (KeyValuePair<long, int> KV in m_ListDebugMobID)
                            {
                                if (KV.Key >= 0)
                                {
                                    continue;
                                }
                                if (m_CreaturePool.ContainsKey(KV.Key) == false)
                                {
                                    if (m_ListDebugMobID.Remove(KV.Key) == true)
                                    {
                                        m_EnemyNum = m_EnemyNum - 1;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    //step 2: 第0波的下個波次【提前加載】
                    if (nCntBatch == 0 && nCurMobJoin == 1)
                    {
                        BatchLoader NowBatch = m_dicBatchMobLoader[nCntBatch];
                        if (NowBatch.IsRunning == false && NowBatch.m_bPreLoadEnd == false)
                        {
                            Resources.UnloadUnusedAssets();
                            System.GC.Collect();
                            NowBatch.AssetLoadPrefab(NowBatch.m_ListPrefabPath);
                        }

                        if (NowBatch.m_bPreLoadEnd == false)
                        {
                            return;
                        }
                    }
                }
                
                if (nCurMobJoin <= m_nAllJoin)
                {                    
                    m_bLoading = true;
                    Singleton<BattleSceneLoader>.Instance.StartAddChild(OnAddMobInScene);
                    return;
                }
            }

            //檢查勝利、敗北條件      
            if (m_nFightResult == FightResult.eUnknow)
            {
                CheckFightResult(m_nDeadPlayer, m_nDeadEnemy);

                //檢查突發。
                if (m_bReceiveEvent == true && m_bEventBuff == false)
                {
                    SUDDEN EventSpeedUpData = ModuleBase<SaveDataMgr>.Instance.GetSuddenData(2);
                    if (EventSpeedUpData != null)
                    {
                        int nNowSec = (int)m_fRunGameSec;
                        int nLastFrameSec = (int)m_fLastFrameSec;
                        if (nNowSec != nLastFrameSec)
                        {
                            m_fLastFrameSec = m_fRunGameSec;
                            int nSubValue = EventSpeedUpData.n_VALUE_1 - nNowSec;
                            if (nSubValue < 0)
                            {
                                DoActorAddBuff(m_EventSkill);
                                m_bEventBuff = true;
                            }
                        }
                    }
                }
            }
            //結束遊戲定時器開始觸發。
            m_EndGameTimer.Update(-1f);
            //定時器結束後做遊戲動作。
            if (m_EndGameTimer.IsEnd)
            {
                int nBossStatus = IsBossEsc();
                //剃除重複的動作。
                if (!m_bDoFinal)
                {
                    Debug.Log(string.Format("m_bDoFinal = false, nBossStatus = {0}", nBossStatus));
                    if (m_nFightResult == FightResult.eWin)
                    {
                        DoFinalGet();
                        ModuleBase<SaveDataMgr>.Instance.m_Boss = null;
                    }
                    else if (m_nFightResult == FightResult.eLose)
                    { DoLose(); }
                    else
                    {
                        UIHelper.UseClick = false;
                        //全部切為離場狀態。
                        GroupSwitchState(1, DnmAISTATE.e_STATE_LEAVE);
                        DoSaveData();
                    }
                    m_bDoFinal = true;
                    Debug.Log(string.Format("m_bDoFinal = true"));
                }
            }
        }

        public void OnClearBatch()
        {
            List<long> ListClear = new List<long>();
            //檢查哪些是被放到NULL的參考了，移除他。
            foreach (KeyValuePair<long, DnmAIStateMachine> KV in m_dicAIMap)
            {
                if (KV.Value == null)
                {
                    ListClear.Add(KV.Key);
                }
            }
            for (int i = 0; i < ListClear.Count; i++)
            { 
                m_dicAIMap[ListClear[i]] = null;
                m_dicAIMap.Remove(ListClear[i]);
            }
            for (int i = 0; i < m_dicBatchMobLoader.Count; i++)
            {
                BatchLoader BeforeBatch = m_dicBatchMobLoader[i];
                if (BeforeBatch == null)
                {
                    continue;
                }

                BeforeBatch.ClearPrefab(partyAssets);
                m_dicBatchMobLoader[i] = null;                
                break;
            }
        }

        //波次加入場景完成
        void OnAddMobInScene()
        {
            m_nCurMobJoin += 1;

            //生存戰累積條
            if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.Living)
            {
                Singleton<BattleUIController>.Instance.AddSurvivalStage();
            }

            m_bLoading = false;
        }

        void CheckFightResult(int nDeadPlayer, int nDeadEnemy)
        {
            if (m_EndGameTimer.IsStop == false)
            {
                return;
            }

            bool bEarlyQuit = false;
            bool bBossRunSuccess = false;
            if (m_EnemyNum - 1 == nDeadEnemy)
            {
                int nBossStatus = IsBossEsc();
                if (nBossStatus == 2)//boss跑走了
                {
                    m_EnemyNum = m_EnemyNum - 1;
                    bBossRunSuccess = true;

                    bEarlyQuit = true;

                }
            }

            if (nDeadPlayer >= m_PlayerNum ||
                ModuleBase<BattleModule>.Instance.IsBattleTimeOver())
            {
                m_EndGameTimer.IsStop = false;
                m_nFightResult = FightResult.eLose;
                m_RunGameTimer.Pause();
                Singleton<BattleUIController>.Instance.ShowUIObject(
                    Singleton<BattleUIController>.Instance.GetNextActor(), false);
            }
            else if (nDeadEnemy >= m_EnemyNum)
            {
                m_EndGameTimer.IsStop = false;
                m_RunGameTimer.Pause();
                //關閉角色碰撞
                EnableCollider(false, 15);
                Singleton<BattleUIController>.Instance.ShowUIObject(
                    Singleton<BattleUIController>.Instance.GetNextActor(), false);
                Singleton<BattleUIController>.Instance.FocusActorUI(0);
                
                if (bEarlyQuit)
                {
                    m_EndGameTimer.IsEnd = true;
                }
                if (bBossRunSuccess == true)
                {
                    m_nFightResult = FightResult.eUnknow;
                }
                else if (ModuleBase<SaveDataMgr>.Instance.NextStageSceneID(1) > 0)
                {
                    int nBossStatus = IsBossEsc();
                    if (nBossStatus == 3)
                    {
                        m_nFightResult = FightResult.eWin;
                    }
                    else
                    {
                        m_nFightResult = FightResult.eUnknow;
                    }
                }
                else
                {
                    m_nFightResult = FightResult.eWin;
                }
                
                if (ModuleBase<SaveDataMgr>.Instance.HaveGodGift())
                {
                    m_bHaveGodGift = true;
                }
                else
                {
                    m_bHaveGodGift = false;
                }
            }
        }

        private void StartMachine()
        {
            UIHelper.UseClick = true;

            EnableCollider(true, 15);
            if (m_bWaitBossCutIn)
            {
                Time.timeScale = 1f;
            }
            NotifyMachine(1, 0, 0, 0f);
            NotifyMachine(1, 1, 0, 0f);
        }

        void DoWinSpriteEnd()
        {
            if (SpriteWin != null)
            {
                NGUITools.SetActive(SpriteWin, false);
            }
        }



        /**
          * type:
          * VALUE     DESCRIPTION
          * 1         開始戰鬥
          * 2         全部暫停或是結束暫停。
          * 3         秀boss(param X 秀boss類型 )
          * 4         魔王逃跑了
          * 5         勝利或是失敗
          * 7         battlestart（進到戰場後開始的準備時間。
          * 8         銷毀角色池。
          */
        public void NotifyMachine(int nNotifyType, int ParamX, int ParamY, float ParamF)
        {
            foreach (KeyValuePair<long, DnmAIStateMachine> KV in m_dicAIMap)
            {
                DnmAIStateMachine ActAI = KV.Value;
                if (ActAI == null)
                {
                    continue;
                }
                ActAI.OnNotify(nNotifyType, ParamX, ParamY, ParamF);
            }
        }


        /*
        * 註冊AI於角色池
        * return 程式可以參考回傳的 DnmAIStateMachine
        */
        public DnmAIStateMachine RegisterAI(Creature.CCreature NewCreature, GameObject ActorObj)
        {

            if (m_dicAIMap == null)
            {
                return null;
            }
            if (NewCreature == null)
            {
                return null;
            }
            long nIdentify = NewCreature.ID;
            DnmAIStateMachine FoundMachine = GetAIMachine(nIdentify);
            if (FoundMachine != null)
            {
                return FoundMachine;
            }

            //開始MAKE UP Machine...
            if (NewCreature is CMob)
            {
                if (NewCreature.IsBoss)
                {
                    FoundMachine = ActorObj.AddComponent<DnmMachineBoss>();
                }
                else if (NewCreature is CPVPMob)
                {
                    FoundMachine = ActorObj.AddComponent<DnmMachinePVP>();
                }
                else if (NewCreature.WaitBornSec > 0)
                {
                    FoundMachine = ActorObj.AddComponent<DnmMachineJoinMob>();
                    if (NewCreature.Team == 1 && NewCreature.JoinGame)
                    {
                        NewCreature.JoinGame = false;
                    }
                }
                else
                {
                    FoundMachine = ActorObj.AddComponent<DnmAIStateMachine>();
                }
            }
            else
            {
                switch (NewCreature.RoleType)
                {
                    case 1:
                    case 2:
                    case 4:
                        FoundMachine = ActorObj.AddComponent<DnmMachinePlayer>();
                        break;
                    case 8:
                        FoundMachine = ActorObj.AddComponent<DnmMachinePriest>();
                        break;
                    default:
                        FoundMachine = ActorObj.AddComponent<DnmMachinePlayer>();
                        break;
                }
            }

            FoundMachine.m_ActorObj = ActorObj;
            FoundMachine.MyCreature = NewCreature;
            FoundMachine.MakeUpAI();

            m_dicAIMap.Add(nIdentify, FoundMachine);
            return FoundMachine;
        }

        /*
        * 找尋AI於角色池
        * return 程式可以參考回傳的 DnmAIStateMachine
        */
        public DnmAIStateMachine GetAIMachine(long nIdentify)
        {
            if (m_dicAIMap == null)
            {
                return null;
            }
            int nCnt = m_dicAIMap.Count;
            if (nCnt <= 0)
            {
                return null;
            }
            bool bHaveID = m_dicAIMap.ContainsKey(nIdentify);
            if (!bHaveID)
            {
                return null;
            }
            return m_dicAIMap[nIdentify];
        }

        public Creature.CCreature GetCreature(long nID)
        {
            if (m_CreaturePool == null)
            {
                return null;
            }
            bool bHaveID = m_CreaturePool.ContainsKey(nID);
            if (!bHaveID)
            {
                return null;
            }
            Creature.CCreature FoundCre = m_CreaturePool[nID];
            if (FoundCre == null)
            {
                return null;
            }
            return FoundCre;
        }

        public Creature.CCreature GetBoss()
        {
            if (m_CreaturePool == null)
            {
                return null;
            }
            foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
            {
                if (KV.Value == null)
                {
                    continue;
                }
                Creature.CCreature TempObj = KV.Value;
                if (TempObj.ID >= 0)
                {
                    continue;
                }
                if (TempObj.IsBoss)
                {
                    return KV.Value;
                }
            }
            return null;
        }

        //回傳：0沒有Boss 1戰鬥中 2走了 3死了
        public int IsBossEsc()
        {
            Creature.CCreature Boss = GetBoss();
            if (Boss == null)
            {
                return 0;
            }

            if (Boss.IsDead())
            {
                return 3;
            }
            if (Boss.JoinGame == false)
            {
                return 2;
            }
            return 1;
        }

        public bool DelAIMachine(long nIdentify)
        {
            if (GetAIMachine(nIdentify) == null)
            {
                return false;
            }
            bool FindOut = m_dicAIMap.Remove(nIdentify);
            return FindOut;
        }

        public virtual void OnNotify()
        {

        }
        //Funcation：玩家點擊後開始移動...
        public void MoveTo()
        {
            long nID = Singleton<PlayCtrller>.Instance.m_n64MoveID;
            GameObject DragTarget = Singleton<PlayCtrller>.Instance.m_DragMoveTarget;
            Vector3 vNowPos = DragTarget.transform.localPosition;
            Vector2 vTempPos = new Vector2(vNowPos.x, vNowPos.z);

            ActorMoveCommand MoveCmd = new ActorMoveCommand()
            {
                commandType = ActorCommandType.Move,
                targetPosition = vTempPos
            };
            DnmAIStateMachine TempAI = GetAIMachine(nID);
            if (TempAI != null && TempAI.MyCreature != null)
            {
                TempAI.MyCreature.FocusID = 0;
                TempAI.TargetCreature = null;
                TempAI.m_Behaviour.DoCmd(MoveCmd);

            }


            // Without a machine there is nothing to move.
            if (TempAI == null)
            {
                Singleton<PlayCtrller>.Instance.m_n64MoveID = 0;
                return;
            }
            if (TempAI.CurState is AIStateMoveTouch)
            {
                AIStateMoveTouch MoveTouch = (AIStateMoveTouch)TempAI.CurState;
                MoveTouch.m_vTarPos = new Vector2(vTempPos.x, vTempPos.y);
            }
            else
            {
                StateCreator.CState ChangeState;
                bool bGetState = TempAI.GetState("AIStateMoveTouch", out ChangeState);
                if (bGetState && ChangeState is AIStateMoveTouch)
                {
                    AIStateMoveTouch MoveTouch = (AIStateMoveTouch)ChangeState;
                    MoveTouch.Machine = TempAI;
                    MoveTouch.m_vTarPos = new Vector2(vTempPos.x, vTempPos.y);
                    NotifyNextState(nID, "AIStateMoveTouch");
                }                                            
            }            

            Singleton<PlayCtrller>.Instance.m_n64MoveID = 0;
        }

        public void SetActiveMoveObj(bool bEnable)
        {
            Singleton<PlayCtrller>.Instance.m_MoveLineRender.enabled = bEnable;
            PlayCtrller.DragOnTag(bEnable, Vector3.zero);
            NGUITools.SetActive(Singleton<PlayCtrller>.Instance.m_DragMoveTarget, bEnable);

            if (bEnable == false)
            {
                EnableCollider(true, 15);
            }
        }

        public virtual void NotifyActorClick(long nID, int nActType)
        {
            switch (nActType)
            {
                case 0:
                    if (nID < 0)
                    {
                        //傷害對方
                        long nSelectID = Singleton<PlayCtrller>.Instance.m_n64SelectID;
                        if (nSelectID > 0)
                        {
                            DoAtkEnemy(nSelectID, nID);
                        }

                        DnmAIStateMachine VicAI = GetAIMachine(nID);
                        if (VicAI == null)
                        {
                            return;
                        }

                    }
                    else
                    {
                        //選擇對方
                        Singleton<PlayCtrller>.Instance.m_n64SelectID = nID;
                    }
                    break;
                //eButton_ClickBackground
                case 1:
                    int nAntiCampID = 1;

                    foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
                    {
                        Creature.CCreature Cre = KV.Value;
                        if (Cre == null)
                        {
                            continue;
                        }
                        if ((Cre.Faction & nAntiCampID) <= 0)
                        {
                            continue;
                        }

                        DnmAIStateMachine VicAI = GetAIMachine(KV.Key);
                        if (VicAI == null)
                        {
                            continue;
                        }
                        //還原速度
                        if (VicAI.m_Behaviour != null)
                        {
                            VicAI.m_Behaviour.moveSpeed = Cre.m_BaseData.f_SPEED;
                        }
                        StateCreator.CState CurrentState = null;
                        bool bGet = VicAI.GetState("AIStateFindTarget", out CurrentState);
                        if (!bGet || CurrentState == null)
                        {
                            continue;
                        }
                        AIStateFindTarget FindState = CurrentState as AIStateFindTarget;
                        if (FindState == null)
                        {
                            continue;
                        }

                        FindState.m_n64FocusID = 0;

                        if (VicAI.MyCreature == null)
                        {
                            continue;
                        }
                    }
                    break;
            }
        }

        public void DoFocusAttack(long nID)
        {
            int nAntiCampID = 1;
            foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
            {
                Creature.CCreature Cre = KV.Value;
                if (Cre == null)
                {
                    continue;
                }
                if ((Cre.Faction & nAntiCampID) <= 0)
                {
                    continue;
                }

                DnmAIStateMachine VicAI = GetAIMachine(KV.Key);
                if (VicAI == null)
                {
                    continue;
                }
                StateCreator.CState CurrentState = null;
                bool bGet = VicAI.GetState("AIStateFindTarget", out CurrentState);
                if (!bGet || CurrentState == null)
                {
                    continue;
                }
                AIStateFindTarget FindState = CurrentState as AIStateFindTarget;
                if (FindState == null)
                {
                    continue;
                }

                Cre.m_Attribute.m_bFighting = false;
                FindState.m_n64FocusID = nID;
                Cre.m_AddData.f_SPEED = m_nAddSpeed;
                if (VicAI.m_Behaviour != null)
                {
                    VicAI.m_Behaviour.moveSpeed = Cre.m_BaseData.f_SPEED + Cre.m_AddData.f_SPEED;
                }
            }
        }
        
        public void DoAtkEnemy(long nMyId, long nTarId)
        {
            Creature.CCreature ActCreature = GetCreature(nMyId);
            if (ActCreature == null)
            {
                return;
            }
            
            ActCreature.FocusID = nTarId;
            SwitchState(nMyId, DnmAISTATE.e_STATE_FIND);
        }

        public void DoProtect(long nID)
        {
            long nTarID = 0;

            Creature.CCreature Cre = GetCreature(nID);
            if (Cre == null)
            {
                return;
            }

            DnmAIStateMachine MyAI = GetAIMachine(nID);
            if (MyAI == null)
            {
                return;
            }
            if (MyAI.TargetCreature != null)
            {
                nTarID = MyAI.TargetCreature.ID;
            }
            else
            {
                int nCount = Cre.GetHateCount();
                if (nCount <= 0)
                {
                    string s = String.Format("DoProtect({0})--No Target", nID);
                    Debug.Log(s);
                    AI_Act_RandomEnemy RandomAI = new AI_Act_RandomEnemy();

                    Creature.CCreature TarCre = RandomAI.RandomEnemy(nID);
                    if (TarCre != null)
                    {
                        DoFocusAttack(TarCre.ID);
                        s = String.Format("DoProtect--No Target--({0})", TarCre.ID);
                        Debug.Log(s);
                    }
                    return;
                }

                HateData HD = Cre.m_Attribute.m_ListHate.GetTarget();
                if (HD != null)
                {
                    nTarID = HD.m_nIdentify;
                }
            }
            
            DoFocusAttack(nTarID);
        }
        //暫停通知
        //參數：nPauseType：暫停種類
        //bON：開關(打開、關閉)
        public virtual void SetPauseType(UInt64 nPauseType, bool bON)
        {
            if (bON)
            {
                m_n64PauseType |= nPauseType;
            }
            else
            {
                m_n64PauseType &= ~nPauseType;
            }

            if (m_n64PauseType != 0)
            {
                Time.timeScale = 0.0001f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }

        /**
        * 暫停
        * bPause: true 暫停
        * bPause: false 恢復    
       */
        public virtual void NotifyPause(bool bPause, bool bSetPauseType)
        {
            foreach (KeyValuePair<long, DnmAIStateMachine> KV in m_dicAIMap)
            {
                DnmAIStateMachine ActAI = KV.Value;
                if (ActAI == null)
                {
                    continue;
                }

                ActAI.Pause = bPause;
            }

            if (bSetPauseType)
            {
                SetPauseType(0x00000002, bPause);
            }
        }
        /** 
        * 暫停或恢復實際遊戲時間
        */
        public virtual void NotifyStop(bool bStop)
        {
            SetPauseType(0x00000001, bStop);
        }

        /**
         * 播放技能CutIn
         * bStart=true 為開始時對角色加上特殊技能效果
         * */

        public virtual bool NotifyPlayCutIn(bool bStart, long nID)
        {
            if (bStart)
            {
                DnmAIStateMachine FoundMachine = GetAIMachine(nID);
                if (FoundMachine == null)
                {
                    return false;
                }
                if (FoundMachine.MyCreature == null)
                {
                    return false;
                }
                if (FoundMachine.MyCreature.IsDead())
                {
                    return false;
                }
                if (FoundMachine.MyCreature.m_BuffSet == null)
                {
                    return false;
                }
                AddBuff(FoundMachine.MyCreature, FoundMachine.MyCreature.m_Attribute.m_SpecialAtk,
               ActorCommandType.CutInSkill, null, 0);

                return false;
            }

            //結束cut場景
            return true;
        }

        public virtual void OnCutInFinish()
        {
            NotifyPause(false, true);
            //是否有加速
            if (Singleton<BattleUIController>.Instance.FastForward)
            {
                Time.timeScale = Singleton<BattleUIController>.Instance.FastTimeScale;
            }
        }

        public virtual void SwitchState(long nID, DnmAISTATE eState)
        {
            DnmAIStateMachine ActAI = GetAIMachine(nID);
            if (ActAI == null)
            {
                return;
            }
            if (ActAI.CurState == null)
            {
                return;
            }

            ActAI.SwitchState(eState);
        }

        public void GroupSwitchState(int nFaction, DnmAISTATE eState)
        {

            foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
            {
                long nID = KV.Key;
                Creature.CCreature Cre = KV.Value;
                if (Cre == null)
                {
                    continue;
                }
                if ((Cre.Faction & nFaction) <= 0)
                {
                    continue;
                }
                if (Cre.IsDead())
                {
                    continue;
                }
                if (Cre.JoinGame == false)
                {
                    continue;
                }
                SwitchState(nID, eState);
            }

        }

        public void ClearMobExcludeID(long nExID, int nFaction, DnmAISTATE eState)
        {
            foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
            {
                long nID = KV.Key;
                Creature.CCreature Cre = KV.Value;
                if (Cre == null)
                {
                    continue;
                }
                if ((Cre.Faction & nFaction) <= 0)
                {
                    continue;
                }
                if (Cre.IsDead())
                {
                    continue;
                }
                if (nExID == nID)
                {
                    continue;
                }

                SwitchState(nID, eState);
            }
        }
        //Function：將尚未加入遊戲中的怪物暫停
        public void PauseOutsideMob()
        {
            foreach (KeyValuePair<long, DnmAIStateMachine> KV in m_dicAIMap)
            {

                DnmAIStateMachine ActAI = KV.Value;
                if (ActAI == null)
                {
                    continue;
                }
                if (ActAI.MyCreature == null)
                {
                    continue;
                }
                if (ActAI.MyCreature.IsBoss)
                {
                    continue;
                }
                if (ActAI.MyCreature.JoinGame)
                {
                    continue;
                }
                if (ActAI.MyCreatureID <= 0)
                {
                    ActAI.Pause = true;
                }
            }
        }

        //將尚未加入遊戲中的怪物設為死亡
        public void SetDeadOutsideMob()
        {
            foreach (KeyValuePair<long, DnmAIStateMachine> KV in m_dicAIMap)
            {

                DnmAIStateMachine ActAI = KV.Value;
                if (ActAI == null)
                {
                    continue;
                }
                if (ActAI.MyCreature == null)
                {
                    continue;
                }
                if (ActAI.MyCreature.IsBoss)
                {
                    continue;
                }
                if (ActAI.MyCreature.JoinGame)
                {
                    continue;
                }
                if (ActAI.MyCreatureID <= 0)
                {
                    ActAI.MyCreature.m_Attribute.m_bDead = true;
                }
            }
        }

        public virtual void NotifyNextState(long nID, string sStateName)
        {
            if (string.IsNullOrEmpty(sStateName))
            {
                return;
            }

            DnmAIStateMachine ActAI = GetAIMachine(nID);
            if (ActAI == null)
            {
                return;
            }

            if (ActAI.CurState == null)
            {
                return;
            }
            ActAI.CurState.End();
            ActAI.CurState.ToNextState(sStateName);
        }
       
        public void ForceNextState(int nFaction, string sStateName)
        {
            if (string.IsNullOrEmpty(sStateName))
            {
                return;
            }

            foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
            {
                long nID = KV.Key;
                Creature.CCreature Cre = KV.Value;
                if (Cre == null)
                {
                    continue;
                }
                if ((Cre.Faction & nFaction) <= 0)
                {
                    continue;
                }
                if (Cre.IsDead())
                {
                    continue;
                }
                if (Cre.JoinGame == false)
                {
                    continue;
                }
                NotifyNextState(nID, sStateName);
            }
        }

        public virtual void NotifyBeAtk(long nAtkID, long nBeAtkID, int nAddBase)
        {
            DnmAIStateMachine BeAtkAI = GetAIMachine(nBeAtkID);
            if (BeAtkAI == null)
            {
                return;
            }
            DnmAIStateMachine AtkAI = GetAIMachine(nAtkID);
            if (AtkAI == null)
            {
                return;
            }

            if (BeAtkAI.MyCreature == null)
            {
                return;
            }
            if (AtkAI.MyCreature == null)
            {
                return;
            }
            int nSetKey = BeAtkAI.MyCreature.Faction & AtkAI.MyCreature.Faction;
            if (nSetKey > 0)
            {
                return;
            }
            BeAtkAI.NotifyBeAtk(nAtkID, nAddBase);
        }

        public virtual void NotifyOtherSide(long nSourceID, int nValue)
        {
            if (nValue == 0)
            { return; }
            foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
            {
                Creature.CCreature Cre = KV.Value;
                if (Cre == null)
                {
                    continue;
                }

                if (nSourceID > 0 && Cre.ID < 0)
                {
                    NotifyBeAtk(nSourceID, Cre.ID, nValue);
                }
                else if (nSourceID < 0 && Cre.ID > 0)
                {
                    NotifyBeAtk(nSourceID, Cre.ID, nValue);
                }
                else
                {
                }
            }
        }

        public virtual void NotifyOnGameOver()
        {
        }

        public void DoFinalGet()
        {
            Singleton<BattleUIController>.Instance.OnRefreshFastForward(0);

            bool bRunEnding = OpenDrama(BattleDramaType.Ending, ShowBattleResult);

            if (bRunEnding == false)
            {
                ShowBattleResult();
            }
            ModuleBase<SaveDataMgr>.Instance.m_AssistInfo = null; //清除輔攻使用場景記憶體空間
        }

        private void ShowBattleResult()
        {
            Time.timeScale = 1f;

            if (m_BlurEffect != null)
            {
                m_BlurEffect.enabled = true;
            }

            if (m_UICamera != null)
            {
                m_UICamera.enabled = false;
            }

            NotifyPause(true, false);
            BattleType NowBattleType = ModuleBase<BattleModule>.Instance.GetBattleType();
            if (NowBattleType == BattleType.ASSIST)
            {
                if (ModuleBase<SaveDataMgr>.Instance.m_AssistInfo != null)
                {
                    Debug.Log(string.Format("ShowBattleResult()--SendAssistBattleEndToServer--begin"));

                    int BossBaseHP = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_nRemainHP;
                    int nDamage = 0;
                    Creature.CCreature Boss = GetBoss();
                    if (Boss != null && BossBaseHP > Boss.HP)
                    {
                        nDamage = BossBaseHP - Boss.HP;
                    }
                    ModuleBase<AssistModule>.Instance.SendAssistBattleEndToServer(
                        ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_AssistOwner, nDamage, true);
                }
            }
            else if (NowBattleType == BattleType.PVP)
            {
                ModuleBase<PVPModule>.Instance.SendPVPBattleEndToServer(true);
            }
            else
            {
                Debug.Log(string.Format("ShowBattleResult()--SendBattleEndToServer--begin"));

                bool bGetEvent = m_bReceiveEvent && m_bEventBuff == false ? true : false;
                ModuleBase<BattleModule>.Instance.SendBattleEndToServer(true, bGetEvent,
                    (IsReceive) =>
                    {
                        if (IsReceive == true)
                        {
                            BattleResultUIData resultData = new BattleResultUIData();
                            resultData.bWin = true;

                            Singleton<UIManager>.Instance.Popup(UIName.Battle_Result, resultData);

                            Debug.Log(string.Format("SendBattleEndToServer--End, ShowBattleResult()"));
                        }
                    });
            }
        }

        public void DoLose()
        {
            Singleton<BattleUIController>.Instance.OnRefreshFastForward(0);

            BattleType NowBattleType = ModuleBase<BattleModule>.Instance.GetBattleType();
            switch (NowBattleType)
            {
                case BattleType.ASSIST:
                    if (ModuleBase<SaveDataMgr>.Instance.m_AssistInfo != null)
                    {
                        Debug.Log(string.Format("DoLose()--SendAssistBattleEndToServer--begin"));

                        int BossBaseHP = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_nRemainHP;
                        int nDamage = 0;

                        Creature.CCreature Boss = GetBoss();
                        if (Boss != null && BossBaseHP > Boss.HP)
                        {
                            nDamage = BossBaseHP - Boss.HP;
                        }

                        ModuleBase<AssistModule>.Instance.SendAssistBattleEndToServer(
                            ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_AssistOwner, nDamage, false);
                    }
                    break;
                case BattleType.PVP:
                    ModuleBase<PVPModule>.Instance.SendPVPBattleEndToServer(false);
                    break;
                case BattleType.Living:
                    ModuleBase<BattleModule>.Instance.SendBattleEndToServer(false, false,
                        (IsReceive) =>
                        {
                            if (IsReceive == true)
                            {
                                BattleResultUIData resultData = new BattleResultUIData();
                                resultData.bWin = false;

                                Singleton<UIManager>.Instance.Popup(UIName.Battle_Result, resultData);
                            }
                        });
                    break;
                case BattleType.Normal:
                case BattleType.Activity:
                    BattleResultUIData resultData = new BattleResultUIData();
                    resultData.bWin = false;

                    Singleton<UIManager>.Instance.Popup(UIName.Battle_Result, resultData);
                    break;
            }
            ModuleBase<SaveDataMgr>.Instance.m_AssistInfo = null; //清除輔攻使用場景記憶體空間
        }

        public void DoGameOver()
        {
            DoSwitchScene();
        }

        public void DoSwitchScene()
        {
            UIHelper.UseClick = true;

            Singleton<AudioManager>.Instance.Stop(0);
            ModuleBase<SaveDataMgr>.Instance.ReturnToMain(null);
        }

        public void DoSaveData()
        {
            int nAI = 1;

            foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
            {
                Creature.CCreature Cre = KV.Value;
                if (Cre == null)
                {
                    continue;
                }
                //抓出所有我方角色
                if ((Cre.Faction & nAI) <= 0)
                {
                    continue;
                }
                //排除敵方
                if (KV.Key <= 0)
                {
                    continue;
                }
                //死亡歸0
                if (Cre.IsDead())
                {
                    ActorSaveData SaveData = new ActorSaveData();
                    SaveData.m_nUniqueID = KV.Key;
                    SaveData.m_nHP = 0;
                    SaveData.m_nSpPoints = 0;
                    ModuleBase<SaveDataMgr>.Instance.AddActorSaveData(KV.Key, SaveData);
                }
                else
                {
                    ActorUIObj ActUI = Singleton<BattleUIController>.Instance.GetActorUIObj(KV.Key);
                    if (ActUI == null)
                    {
                        continue;
                    }
                    if (ActUI.m_SpSkillData == null)
                    {
                        continue;
                    }
                    int nSPPoints = ActUI.m_SpSkillData.m_nCurSPPoints;
                    if (nSPPoints + 1 <= ActUI.m_SpSkillData.m_nCostMax)
                    {
                        nSPPoints += 1;
                    }
                    int nHp = Cre.HP;
                    if (nHp > Cre.MaxHP)
                    {
                        nHp = Cre.MaxHP;
                    }
                    ActorSaveData SaveData = new ActorSaveData();
                    SaveData.m_nUniqueID = KV.Key;
                    SaveData.m_nHP = nHp;
                    SaveData.m_nSpPoints = nSPPoints;
                    ModuleBase<SaveDataMgr>.Instance.AddActorSaveData(KV.Key, SaveData);

                }
            }
        }
        //戰鬥結束後跳轉場景
        public void SendSwitchSceneEvet()
        {
            //處理神獎勵
            if (m_bHaveGodGift && m_bWaitBossCutIn)
            {
                m_bHaveGodGift = false;
                return;
            }
            Singleton<BattleUIController>.Instance.ShowBattleEnd(DoSwitchScene);

        }

        public void DoActorLeaveScene()
        {
            int nAI = 1;
            int nLeaveCnt = 0;

            foreach (KeyValuePair<long, DnmAIStateMachine> KV in m_dicAIMap)
            {
                DnmAIStateMachine ActAI = KV.Value;
                if (ActAI == null)
                {
                    continue;
                }

                Creature.CCreature Cre = ActAI.MyCreature;
                if (Cre == null)
                {
                    continue;
                }
                //抓出所有我方角色
                if ((Cre.Faction & nAI) <= 0)
                {
                    continue;
                }
                //排除敵方
                if (KV.Key <= 0)
                {
                    continue;
                }
                //還沒離開場景
                if (Cre.JoinGame)
                {
                    continue;
                }
                nLeaveCnt += 1;
            }
            //存活的角色都離開場景後才跳轉場景
            if (nLeaveCnt >= m_PlayerNum - m_nDeadPlayer)
            {
                ModuleBase<SaveDataMgr>.Instance.SwitchSceneNext();
            }
        }

        public void DoActorAddBuff(SKILL_DATA SkillData)
        {
            if (SkillData == null)
            {
                return;
            }

            int nAI = 1;

            foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
            {
                Creature.CCreature Cre = KV.Value;
                if (Cre == null)
                {
                    continue;
                }
                //抓出所有我方角色
                if ((Cre.Faction & nAI) <= 0)
                {
                    continue;
                }
                //排除敵方
                if (KV.Key <= 0)
                {
                    continue;
                }
                if (Cre.JoinGame == false)
                {
                    continue;
                }

                AddBuff(Cre, SkillData, ActorCommandType.Buff, null, 0);
            }
        }

        public bool LoadSceneData(int nFullID)
        {
            if (nFullID <= 0)
            {
                Debug.Log(string.Format("Error SceneID = {0}", nFullID));
                return false;
            }

            m_SceneDataRow = ConstDataReader.Instance.GetRowByFullID<SCENE>(nFullID);

            if (m_SceneDataRow == null)
            {
                Debug.Log(string.Format("Error SceneID = {0}, m_SceneDataRow = null", nFullID));
                return false;
            }

            SCENE SceneData = (SCENE)m_SceneDataRow;
            if (SceneData == null)
            {
                Debug.Log(string.Format("Error SceneID = {0}, SceneData = null", nFullID));
                return false;
            }
            m_ConstScene = SceneData;

            m_mapInitXY.Add(1, new Vector3(14f, 0f, 15f));
            m_mapInitXY.Add(2, new Vector3(21f, 0f, 15f));
            m_mapInitXY.Add(3, new Vector3(29f, 0f, 15f));
            m_mapInitXY.Add(4, new Vector3(13f, 0f, -10f));
            m_mapInitXY.Add(5, new Vector3(19f, 0f, -10f));
            m_mapInitXY.Add(6, new Vector3(25f, 0f, -10f));
            //outside
            m_mapInitXY.Add(7, new Vector3(50f, 0f, 0f));
            m_mapInitXY.Add(8, new Vector3(55f, 0f, 15f));
            m_mapInitXY.Add(9, new Vector3(55f, 0f, -10f));
            m_mapInitXY.Add(10, new Vector3(60f, 0f, 0f));
            m_mapInitXY.Add(11, new Vector3(65f, 0f, 15f));
            m_mapInitXY.Add(12, new Vector3(65f, 0f, -10f));
            //Jump
            m_mapInitXY.Add(13, new Vector3(15f, 0f, 40f));
            m_mapInitXY.Add(14, new Vector3(0f, 0f, 40f));
            m_mapInitXY.Add(15, new Vector3(25f, 0f, 40f));

            m_mapInitXY.Add(16, new Vector3(-15f, 0f, -20f));
            m_mapInitXY.Add(17, new Vector3(0f, 0f, -20f));
            m_mapInitXY.Add(18, new Vector3(15f, 0f, -20f));
            m_mapInitXY.Add(30, new Vector3(50f, 0f, 0f));
            m_mapInitXY.Add(40, new Vector3(50f, 0f, 0f));
            m_mapInitXY.Add(50, new Vector3(-50f, 0f, -5f));            

            m_ListBornInside.Add(m_ConstScene.n_MOB_BORN1);
            m_ListBornInside.Add(m_ConstScene.n_MOB_BORN2);
            m_ListBornInside.Add(m_ConstScene.n_MOB_BORN3);
            m_ListBornInside.Add(m_ConstScene.n_MOB_BORN4);
            m_ListBornInside.Add(m_ConstScene.n_MOB_BORN5);
            m_ListBornInside.Add(m_ConstScene.n_MOB_BORN6);

            return true;
        }

        public Vector3 GetBornPos(int nBorn)
        {
            if (m_mapInitXY == null)
            {
                return Vector3.zero;
            }

            if (m_mapInitXY.ContainsKey(nBorn) == false)
            {
                return Vector3.zero;
            }

            Vector3 InitPos = m_mapInitXY[nBorn];
            return new Vector3(InitPos.x, InitPos.y, InitPos.z);
        }    
        //用於添加陸地波次怪物的出生地
        public void AddMobXY(string sXY, long nID)
        {
            if (string.IsNullOrEmpty(sXY))
            {
                return;
            }

            string[] aData = sXY.Split(',');

            if (aData.Length < 2)
            {
                return;
            }
            m_mapInitXY.Add(nID,
                new Vector2(int.Parse(aData[0]), int.Parse(aData[1]))
                   );
        }

        public bool IsExistWeak()
        {
            if (m_CreaturePool == null)
            {
                return false;
            }
            foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
            {
                Creature.CCreature Cre = KV.Value;
                if (Cre == null)
                {
                    continue;
                }

                if (Cre.IsDead() || Cre.JoinGame == false)
                {
                    continue;
                }

                if (Cre.m_Attribute == null)
                {
                    continue;
                }

                if (Cre.IsWeak())
                {
                    return true;
                }
            }

            return false;
        }
        
        public void AdjustBorn()
        {
            PartyItem PartyData = ModuleBase<BattleModule>.Instance.GetParty();
            if (PartyData == null)
            {
                return;
            }

            m_GetMemList = PartyData.MemberListWithFriend;
            if (m_GetMemList == null)
            {
                return;
            }

            long nLeadID = 0;
            long nHelpID = 0;
            long nSupptID = 0;
            if (PartyData.Leader != null)
            {
                nLeadID = PartyData.Leader.UniqueID;
            }
            if (PartyData.Friend != null)
            {
                nHelpID = PartyData.Friend.UniqueID;
            }
            if (PartyData.Supporter != null)
            {
                nSupptID = PartyData.Supporter.UniqueID;
            }

            //代表角色已被使用
            for (int i = 0; i < m_GetMemList.Count; i++)
            {
                CardSlot CS = m_GetMemList[i];
                if (CS == null)
                {
                    continue;
                }
                if (CS.CurrentItem == null)
                {
                    continue;
                }
                CS.IsUsed = false;
                if (CS.IsFriend)
                {
                    continue;
                }
                if (CS.CurrentItem.CardType == BaseCard.eCardType.AGENTCARD)
                {
                    continue;
                }
                if (CS.CurrentItem.UniqueID <= 0)
                {
                    continue;
                }
                if (ModuleBase<BattleModule>.Instance.GetBattleType() != BattleType.PVP)
                {
                    if (CS.CurrentItem.UniqueID == nSupptID)
                    {
                        CS.IsUsed = true;
                        continue;
                    }
                }

            }
            Dictionary<long, int> SortMember = new Dictionary<long, int>();
            //預先排序Key是唯一ID，Value是索引
            for (int i = 0; i < m_ListActorBorn.Count; i++)
            {
                //1=leader 2=player 4=helper 8=priest

                CardSlot CS = null;
                if (i == 0)
                {
                    CS = GetCardSlot(1);
                    if (CS == null) { CS = GetCardSlot(2); }
                    if (CS == null) { CS = GetCardSlot(4); }
                    if (CS == null) { CS = GetCardSlot(8); }
                }
                else
                {
                    CS = GetCardSlot(4);
                    if (CS == null) { CS = GetCardSlot(8); }
                    if (CS == null) { CS = GetCardSlot(2); }
                    if (CS == null) { CS = GetCardSlot(1); }
                }

                if (CS == null || CS.CurrentItem == null)
                { continue; }
                SortMember.Add(CS.UniqueID, i);
            }
            foreach (CardSlot CS in m_GetMemList)
            {
                if (CS == null || CS.CurrentItem == null)
                { continue; }
                int nKey = 0;
                if (SortMember.TryGetValue(CS.UniqueID, out nKey) == false)
                {
                    continue;
                }
                int nRoleType = 2;
                if (CS.CurrentItem.UniqueID == nLeadID)
                {
                    nRoleType = 1;
                }
                if (CS.IsFriend)
                {
                    nRoleType = 4;
                }
                InitActor(nRoleType, CS.CurrentItem, m_ListActorBorn[nKey], true);
            }
        }
        public CardSlot GetCardSlot(int nRoleType, List<CardSlot> cardSlotList = null)
        {
            List<CardSlot> MemList = null;
            if(cardSlotList == null)
            {
                 MemList = m_GetMemList;
            }
            else
            {
                MemList = cardSlotList;
            }

            for (int i = 0; i < MemList.Count; i++)
            {
                CardSlot CS = MemList[i];
                if (CS == null)
                {
                    continue;
                }
                if (CS.IsUsed)
                {
                    continue;
                }
                CardItem CI = CS.CurrentItem;
                if (CI == null)
                {
                    continue;
                }

                if ((int)CI.Role == nRoleType)
                {
                    CS.IsUsed = true;
                    return CS;
                }
            }

            return null;
        }

        public CStartPos GetStartPos(int nRoleType, List<CStartPos> ListStartPos)
        {
            if (ListStartPos == null)
            {
                return null;
            }
            for (int i = 0; i < ListStartPos.Count; i++)
            {
                CStartPos SP = ListStartPos[i];
                if (SP == null)
                {
                    continue;
                }
                if (SP.m_bUsed)
                {
                    continue;
                }
                Creature.CCreature Cre = SP.m_Creature;
                if (Cre == null)
                {
                    continue;
                }
                if (Cre.IsDead())
                {
                    continue;
                }
                if (Cre.RoleType == nRoleType)
                {
                    SP.m_bUsed = true;
                    return SP;
                }
            }

            return null;
        }

        public List<CStartPos> GetStartActorList(out bool bAnyOneDead)
        {
            bAnyOneDead = false;
            List<CStartPos> ListStartPos = new List<CStartPos>();
            for (int i = 0; i < m_ListInitCre.Count; i++)
            {
                Creature.CCreature Cre = m_ListInitCre[i];
                if (Cre == null)
                {
                    continue;
                }
                if (Cre.ID <= 0)
                {
                    continue;
                }
                if (Cre.IsDead())
                {
                    bAnyOneDead = true;
                    continue;
                }
                if (ListStartPos.Count >= 4)
                {
                    break;
                }
                CStartPos SP = new CStartPos();
                SP.m_Creature = Cre;
                SP.m_bUsed = false;
                ListStartPos.Add(SP);
            }

            return ListStartPos;
        }

        public void ResetStartPos(List<CStartPos> ListStartPos)
        {
            for (int i = 0; i < m_ListActorBorn.Count; i++)
            {
                CStartPos SP = null;
                if (i == 0)
                {
                    SP = GetStartPos(1, ListStartPos);
                    if (SP == null) { SP = GetStartPos(2, ListStartPos); }
                    if (SP == null) { SP = GetStartPos(4, ListStartPos); }
                    if (SP == null) { SP = GetStartPos(8, ListStartPos); }
                }
                else
                {
                    SP = GetStartPos(4, ListStartPos);
                    if (SP == null) { SP = GetStartPos(8, ListStartPos); }
                    if (SP == null) { SP = GetStartPos(2, ListStartPos); }
                    if (SP == null) { SP = GetStartPos(1, ListStartPos); }
                }
                if (SP == null || SP.m_Creature == null)
                { continue; }

                DnmAIStateMachine Sider = GetAIMachine(SP.m_Creature.ID);
                if (Sider == null)
                {
                    continue;
                }

                if (Sider.m_Behaviour == null)
                {
                    continue;
                }
                if (Sider.m_Behaviour.CachedTransform == null)
                {
                    continue;
                }

                Vector3 TempPos = new Vector3(0, 0, -18);
                Vector3 vPos = m_ListActorBorn[i];
                Vector3 CurPos = new Vector3(vPos.x, vPos.y, vPos.z);
                Vector3 Direct = TempPos - CurPos;

                Sider.m_Behaviour.CachedTransform.localPosition = CurPos;
                Sider.m_Behaviour.CachedTransform.localRotation = Quaternion.LookRotation(Direct);
                if (SP.m_Creature.JoinGame == false)
                {
                    SP.m_Creature.JoinGame = true;
                }
                if (m_CreaturePool.ContainsKey(SP.m_Creature.ID) == false)
                {
                    m_CreaturePool.Add(SP.m_Creature.ID, SP.m_Creature);
                }
            }
        }

        public void DoReliveActor()
        {
            if (m_dicAIMap == null)
            {
                return;
            }

            ResetMobPos();

            foreach (KeyValuePair<long, DnmAIStateMachine> KV in m_dicAIMap)
            {
                if (KV.Key <= 0)
                {
                    continue;
                }
                if (KV.Value == null)
                {
                    continue;
                }
                DnmMachinePlayer PlayerAI = KV.Value as DnmMachinePlayer;
                if (PlayerAI == null)
                {
                    continue;
                }
                Creature.CCreature Cre = PlayerAI.MyCreature;
                if (Cre == null)
                {
                    continue;
                }
                if (Cre.IsCloneModel)
                {
                    continue;
                }

                Cre.m_Attribute.m_bDead = false;
                Cre.m_Attribute.m_bJoinGame = true;
                Cre.m_Attribute.m_nHP = Cre.MaxHP;
                ActorUIObj ActUI = Singleton<BattleUIController>.Instance.GetActorUIObj(Cre.ID);
                if (ActUI != null)
                {
                    ActUI.m_bInitActive = true;
                }
                PlayerAI.m_Behaviour.UpdateLifeBar();
                if (Cre.m_BuffSet != null)
                {
                    Cre.m_BuffSet.DelReliveBuff();
                }
                if (Cre.m_SkillCD != null)
                {
                    Cre.m_SkillCD.ClearAllCD();
                }

                Cre.PrepareSkill = Cre.GetNormalSkill();
                PlayerAI.m_ActorObj.SetActive(true);
                PlayerAI.m_Behaviour.CachedTransform.localPosition = Cre.m_Attribute.m_vCurPos;
                PlayerAI.SwitchState(DnmAISTATE.e_STATE_FIND);

                //重新建立角色模型。
                if (PlayerAI.m_Behaviour != null)
                {
                    ActorIdleCommand IdleCmd = new ActorIdleCommand()
                    {
                        commandType = ActorCommandType.Idle
                    };
                    PlayerAI.m_Behaviour.DoCmd(IdleCmd);
                    PlayerAI.m_Behaviour.m_Behaviour.OnReCreate();
                }
            

                StateCreator.CState ChangeState;
                bool bGetState = PlayerAI.GetState("AIStateSupportStartMoveJoin",
                    out ChangeState);

                if(bGetState)
                {
                    ActUI.m_bInitActive = false;
                    Cre.m_Attribute.m_bJoinGame = false;
                    PlayerAI.m_bRunBaseUpdate = false;
                    PlayerAI.ToNextState(ChangeState, PlayerAI);

                    if (DnmAIStateMachine.m_CreaturePool.ContainsKey(Cre.ID))
                    {
                        DnmAIStateMachine.m_CreaturePool.Remove(Cre.ID);
                    }
                }


                m_nDeadPlayer -= 1;
                if (m_nDeadPlayer <= 0)
                {
                    m_nDeadPlayer = 0;
                }

                for (int i = 0; i < PlayerAI.m_ActorObj.transform.childCount; i++)
                {
                    Transform childTrans = PlayerAI.m_ActorObj.transform.GetChild(i);
                    if (childTrans == null)
                    {
                        continue;
                    }
                    if (childTrans.gameObject.name != "ShowText")
                    {
                        continue;
                    }

                    UILabel[] ObjLabels = childTrans.gameObject.GetComponentsInChildren<UILabel>();
                    if (ObjLabels == null)
                    {
                        continue;
                    }
                    if (ObjLabels.Length <= 0)
                    {
                        continue;
                    }

                    for (int j = 0; j < ObjLabels.Length; j++)
                    {
                        ObjLabels[j].text = string.Empty;
                    }
                    break;
                }
            }

            m_nFightResult = FightResult.eUnknow;
            m_EndGameTimer.Reset();
            m_EndGameTimer.IsStop = true;
            m_fRunGameSec = 0f;
            m_RunGameTimer.Start();
            m_bDoFinal = false;
            Time.timeScale = Singleton<BattleUIController>.Instance.FastTimeScale;
            Singleton<BattleUIController>.Instance.OnBattleUISetting();
            Singleton<BattleUIController>.Instance.ResetActorUI();
            long nNextActorID = Singleton<BattleUIController>.Instance.GetNextActor();

            Singleton<BattleUIController>.Instance.ClickActorModel(nNextActorID);
            Singleton<BattleUIController>.Instance.ShowUIObject(nNextActorID, true);
            NotifyActorClick(nNextActorID, 0);
        }

        public void ResetMobPos()
        {
            bool IsBossAppend = false;
            Creature.CCreature Boss = GetBoss();
            if (Boss != null && Boss.IsDead() == false)
            {
                int nBossState = IsBossEsc();
                if (nBossState == 2)
                {
                    //BOSS已離開战场
                }
                else
                {

                    DnmAIStateMachine FindAI = GetAIMachine(Boss.ID);
                    if (FindAI != null)
                    {
                        FindAI.CurPos = GetBornPos(3); 
                        IsBossAppend = true;
                    }
                }
            }
            
            List<Vector3> movePos = new List<Vector3>();
            movePos.Add(GetBornPos(6));
            movePos.Add(GetBornPos(2));
            movePos.Add(GetBornPos(5));
            movePos.Add(GetBornPos(1));
            movePos.Add(GetBornPos(4));
            if (IsBossAppend == false)
            {
                movePos.Insert(0, GetBornPos(3));
            }

            //outside
            List<Vector3> jumpPos = new List<Vector3>();
            jumpPos.Add(GetBornPos(7));
            jumpPos.Add(GetBornPos(10));
            jumpPos.Add(GetBornPos(8));
            jumpPos.Add(GetBornPos(11));
            jumpPos.Add(GetBornPos(9));
            jumpPos.Add(GetBornPos(12));

            foreach (KeyValuePair<long, DnmAIStateMachine> KV in m_dicAIMap)
            {
                if (KV.Key >= 0)
                {
                    continue;
                }

                DnmAIStateMachine ActAI = KV.Value;
                if (ActAI == null)
                {
                    continue;
                }
                Creature.CCreature Cre = ActAI.MyCreature;
                if (Cre == null)
                {
                    continue;
                }
                if (Cre.IsDead())
                {
                    continue;
                }

                if (Cre.WaitBornSec > 0)
                {
                    StateCreator.CState FoundBaseData = null;
                    ActAI.GetCurState(ref FoundBaseData);
                    if (FoundBaseData != null)
                    {
                        AIStateStartMoveJoin MoveData = FoundBaseData as AIStateStartMoveJoin;
                        if (MoveData != null)
                        {
                            MoveData.ResetBornSec();
                        }
                    }
                    continue;
                }
                ActAI.SwitchState(DnmAISTATE.e_STATE_FIND);
                if (ActAI.m_Behaviour != null)
                {
                    ActorIdleCommand IdleCmd = new ActorIdleCommand()
                    {
                        commandType = ActorCommandType.Idle
                    };
                    ActAI.m_Behaviour.DoCmd(IdleCmd);
                }
                if (Cre.IsBoss)
                {
                    continue;
                }
                if (movePos.Count > 0)
                {
                    ActAI.CurPos = movePos[0];
                    movePos.RemoveAt(0);
                    Debug.Log(string.Format("AI({0}).CurPos=({1})", KV.Key, ActAI.CurPos));
                    continue;
                }
                if (jumpPos.Count > 0)
                {
                    ActAI.CurPos = jumpPos[0];
                    jumpPos.RemoveAt(0);
                    Debug.Log(string.Format("AI({0}).CurPos=({1})", KV.Key, ActAI.CurPos));
                    if (ActAI.m_Behaviour != null)
                    {
                        ActorMoveCommand MoveCmd = new ActorMoveCommand()
                        {
                            commandType = ActorCommandType.Move,
                            targetPosition = new Vector2(0f, ActAI.CurPosZ)
                        };
                        ActAI.m_Behaviour.DoCmd(MoveCmd);
                    }
                    continue;
                }
                Debug.Log(string.Format("Error-------------->AI({0}).CurPos=({1})", KV.Key, ActAI.CurPos));
            }
        }
        //Funcation：載入PVP對手隊伍
        private void LoadPVPRivalParty()
        {
            PartyItem PartyData = ModuleBase<PVPModule>.Instance.rivalParty;
            if (PartyData == null)
            {
                return;
            }

            List<CardSlot> ListMember = PartyData.MemberList;
            if (ListMember == null)
            {
                return;
            }
            Debug.Log("===== PVP Rival Member Number : " + ListMember.Count.ToString() + " ======");

            long nLeadID = 0;
            long nHelpID = 0;
            long nSupptID = 0;
            if (PartyData.Leader != null)
            {
                nLeadID = PartyData.Leader.UniqueID;
            }
            if (PartyData.Supporter != null)
            {
                nSupptID = PartyData.Supporter.UniqueID;
            }
            int nSubRivalID = 2;
            bool bPVPLeadered = false;
            for (int i = 0; i < m_ListPVPRivalBorn.Count; i++)
            {
                //1=leader 2=rival 4=helper 8=priest
                CardSlot CS = null;
                if (i == 0)
                {
                    CS = GetCardSlot(1, ListMember);
                    if (CS == null) { CS = GetCardSlot(2, ListMember); }
                    if (CS == null) { CS = GetCardSlot(4, ListMember); }
                    if (CS == null) { CS = GetCardSlot(8, ListMember); }
                }
                else
                {
                    CS = GetCardSlot(4, ListMember);
                    if (CS == null) { CS = GetCardSlot(8, ListMember); }
                    if (CS == null) { CS = GetCardSlot(2, ListMember); }
                    if (CS == null) { CS = GetCardSlot(1, ListMember); }
                }

                if (CS != null && CS.CurrentItem != null)
                {
                    if (CS.CurrentItem.UniqueID == nLeadID && !bPVPLeadered)
                    {
                        InitPVPRival(1, CS.CurrentItem, m_ListPVPRivalBorn[i], true);
                        bPVPLeadered = true;
                    }
                    else
                    {                       
                        InitPVPRival(nSubRivalID, CS.CurrentItem, m_ListPVPRivalBorn[i], true);
                        nSubRivalID++;
                    }
                }
            }
        }
        //Funcation：將PVP對手實體化
        //@param nIndex：1,2,3,4順序
        //@param ServerCardData：卡資料結構
        //@param vPos：位置
        public bool InitPVPRival(int nIndex, CardItem ServerCardData, Vector3 vPos,
            bool bJoinGame)
        {
            if (nIndex <= 0)
            {
                return false;
            }

            if (ServerCardData == null)
            {
                return false;
            }

            int nTableID_200000s = 200000;

            int nFullID_200000s = nTableID_200000s + ServerCardData.CardID;
            if (nFullID_200000s <= 0)
            {
                return false;
            }

            long nIdentify = -nIndex;

            CPVPMob NewCAct = new CPVPMob();
            CARD_DATA CardData = LoadCardData(nFullID_200000s);
            if (CardData == null)
            {
                Debug.Log(string.Format("Error: Load CardData({0})", nFullID_200000s));
                return false;
            }

            NewCAct.m_ServerData = ServerCardData;
            NewCAct.m_ConstData = CardData;

            NewCAct.m_Attribute.m_nIdentify = nIdentify;
            NewCAct.m_Attribute.m_vCurPos = vPos;
            NewCAct.m_Attribute.m_nIndex = nIndex;
            NewCAct.m_Attribute.m_nLevel = ServerCardData.Level;

            NewCAct.m_Avatar.m_nFullID = nFullID_200000s;
            NewCAct.m_Avatar.m_sAtlasName = CardData.s_MODEL;
            //卡面武器
            int nTableID_5100000s = 5100000;
            int nFullID_5100000s = nTableID_5100000s + ConstDataUtil.FullToHalf(ServerCardData.WeaponID);
            if (nFullID_5100000s <= nTableID_5100000s)
            {
                NewCAct.m_Avatar.m_nWeaponID = CardData.n_DF_WEAPON;
            }
            else
            {
                NewCAct.m_Avatar.m_nWeaponID = nFullID_5100000s;
            }

            NewCAct.m_Avatar.m_nGrade = ServerCardData.Rare;
            NewCAct.m_Avatar.m_nGender = CardData.n_GENDER;
            if (CardData.n_TEXTURES >= 0)
            {
                NewCAct.m_Avatar.m_nGrade = CardData.n_TEXTURES + 1;
            }

            int nHalfBase = 3;
            int nNormalAtk = ServerCardData.NormalAttackSkillID;
            int nLeaderAbility1 = ServerCardData.LeadSkill1ID;
            int nLeaderActive = ServerCardData.ActiveSkillID;
            int nMainAbility = 0;
            int nSubAbility = 0;

            if (ServerCardData.MainSlotSkill != null)
            {
                nMainAbility = ConstDataUtil.HalfToFull(ServerCardData.MainSlotSkill.SkillID, nHalfBase);
            }
            if (ServerCardData.SubSlotSkill != null)
            {
                nSubAbility = ConstDataUtil.HalfToFull(ServerCardData.SubSlotSkill.SkillID, nHalfBase);
            }

            if (nLeaderAbility1 > 0)
            {
                nLeaderAbility1 = ConstDataUtil.HalfToFull(nLeaderAbility1, nHalfBase);
            }
            if (nLeaderActive > 0)
            {
                nLeaderActive = ConstDataUtil.HalfToFull(nLeaderActive, nHalfBase);
            }
            if (nNormalAtk > 0)
            {
                nNormalAtk = ConstDataUtil.HalfToFull(nNormalAtk, nHalfBase);
            }

            SKILL_DATA FoundSkillData = null;
            if (nFullID_5100000s > 0)
            {
                ITEM_DATA WeaponData = ConstDataReader.Instance.GetRowByFullID<ITEM_DATA>(nFullID_5100000s);
                if (WeaponData != null)
                {
                    FoundSkillData = LoadSkillData(WeaponData.n_SKILL_ID);
                }
            }

            if (FoundSkillData == null)
            {
                FoundSkillData = LoadSkillData(nNormalAtk);
            }

            Debug.Log(string.Format("nNormalAtk = {0}", FoundSkillData == null ? 0 : ConstDataUtil.HalfToFull(FoundSkillData.n_ID, nHalfBase)));
            NewCAct.m_Attribute.m_NormalAtk = FoundSkillData;
            NewCAct.m_Attribute.m_LeadAtk = LoadSkillData(nLeaderAbility1);
            NewCAct.m_Attribute.m_SpecialAtk = LoadSkillData(nLeaderActive);

            NewCAct.m_Attribute.m_listSkillData.Add(LoadSkillData(nMainAbility));
            NewCAct.m_Attribute.m_listSkillData.Add(LoadSkillData(nSubAbility));

            if (NewCAct.m_Attribute.m_NormalAtk != null)
            {
                NewCAct.m_Attribute.m_nAtkDistance = NewCAct.m_Attribute.m_NormalAtk.n_MODIFY_RANGE;

                nNormalAtk = ConstDataUtil.HalfToFull(FoundSkillData.n_ID, nHalfBase);
            }

            ItemType itemType = (ItemType)63;
            List<int> listPassiveSkill = ServerCardData.GetEQEffectList(itemType);
            if (listPassiveSkill != null && listPassiveSkill.Count > 0)
            {
                NewCAct.PassiveSkillList.AddRange(listPassiveSkill);
                NewCAct.m_Attribute.m_listCacheSkillID.AddRange(listPassiveSkill);
            }

            NewCAct.PassiveSkillList.Add(nSubAbility);
            NewCAct.m_Attribute.m_listCacheSkillID.Add(nSubAbility);

            AddPartyCombineSkill(NewCAct, ModuleBase<PVPModule>.Instance.GetPVPRivalActiveChemistries());

            NewCAct.m_Attribute.m_listCacheSkillID.Add(nNormalAtk);
            NewCAct.m_Attribute.m_listCacheSkillID.Add(nLeaderAbility1);
            NewCAct.m_Attribute.m_listCacheSkillID.Add(nLeaderActive);
            NewCAct.m_Attribute.m_listCacheSkillID.Add(nMainAbility);
            NewCAct.m_Attribute.m_listCacheSkillID.Add(nSubAbility);

            List<int> listExSkillID = GetExtraSkillList(NewCAct);
            if (listExSkillID != null && listExSkillID.Count > 0)
            {
                NewCAct.m_Attribute.m_listCacheSkillID.AddRange(listExSkillID);
            }
            NewCAct.m_Attribute.m_nHP = (int)ServerCardData.HealthPoint; //HP
            NewCAct.m_BaseData.n_MaxHP = (int)ServerCardData.HealthPoint; //HP

            if (m_fModelBaseScale <= 0)
            {
                m_fModelBaseScale = 1f;
            }

            //基本移動力再除以100
            NewCAct.m_BaseData.f_SPEED = NewCAct.m_ConstData.n_SPEED * 0.01f;
            NewCAct.m_BaseData.n_ROLE_TYPE = NewCAct.m_ConstData.n_ROLE_TYPE;
            NewCAct.m_BaseData.n_MAGICAREA = (int)ServerCardData.MagicField;
            NewCAct.m_BaseData.n_HITRATE = (int)ServerCardData.HitRate;
            NewCAct.m_BaseData.n_CRI = (int)ServerCardData.CriticalRate;
            NewCAct.m_BaseData.n_CRI_PROPORTION = (int)ServerCardData.CriticalDamage;
            NewCAct.m_BaseData.n_ANTICRTHIT = (int)ServerCardData.ResistCritical;
            NewCAct.m_BaseData.n_DODGE = (int)ServerCardData.Dodge;

            NewCAct.m_BaseData.f_MODEL_RATE = (NewCAct.m_ConstData.n_MODEL_RATE * 0.01f) * m_fModelBaseScale;
            NewCAct.m_BaseData.f_ACT_SPEED = 1f;
            //攻、防
            NewCAct.m_BaseData.n_ATK = (int)ServerCardData.Attack;
            NewCAct.m_BaseData.n_DEF = (int)ServerCardData.Defence;


            NewCAct.AutoAI = true;
            NewCAct.m_Attribute.m_listAutoAction = MakeAutoCmd(NewCAct.m_ConstData.s_ROAMING_MODE);

            foreach (SKILL_DATA FoundItem in NewCAct.m_Attribute.m_listSkillData)
            {
                if (FoundItem == null)
                {
                    continue;
                }

                NewCAct.m_SkillCD.AddCD(FoundItem.n_COOLDOWN);
            }
            NewCAct.m_SkillCD.ClearAllCD();


            int nSharpness = 0;
            int nTexture = 0;
            string sWeaponAtlas = string.Empty;
            ConstDataUtil.GetWeaponAvatarInfo(NewCAct.m_Avatar.m_nWeaponID, ref sWeaponAtlas, ref nSharpness, ref nTexture);

            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Actor/", NewCAct.m_Avatar.m_sAtlasName));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Effect/", NewCAct.m_ConstData.s_FX_MOVE));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("Weapon/", sWeaponAtlas));
            m_ListPrefabPath.Add(AssetHelper.GetAssetRes("WeaponTexture/", sWeaponAtlas + "_" + nTexture));
            for (int i = 0; i <= 3; i++)
            {
                string objActorTexture = string.Format("{0}/{0}_{1}", NewCAct.m_Avatar.m_sAtlasName, i);
                m_ListPrefabPath.Add(AssetHelper.GetAssetRes("ActorTexture/", objActorTexture));
            }

            List<int> listExtraID = GetExtraCreID(NewCAct.m_Attribute.m_listCacheSkillID);
            if (listExtraID != null)
            {
                for (int i = 0; i < listExtraID.Count; i++)
                {
                    int nExtraCreFullID = listExtraID[i];

                    //召喚角色添加Load Asset
                    AddExtraModelRes(nExtraCreFullID, m_ListPrefabPath);
                }
            }

            NewCAct.JoinGame = bJoinGame;
            if (bJoinGame)
            {
                if (m_CreaturePool.ContainsKey(NewCAct.ID))
                {
                    return false;
                }
                m_CreaturePool.Add(NewCAct.ID, NewCAct);
            }

            m_ListInitCre.Add(NewCAct);
            m_EnemyNum += 1;

            return true;
        }

        private void LoadPVPRivalActiveChemistries()
        {
            Dictionary<int, List<int>> GetDicPassive = ModuleBase<PVPModule>.Instance.GetPVPRivalActiveChemistries();
            if (GetDicPassive != null)
            {
                foreach (KeyValuePair<long, Creature.CCreature> KV in m_CreaturePool)
                {
                    Creature.CCreature Cre = KV.Value;
                    if (Cre == null)
                    {
                        continue;
                    }
                    if (Cre.ID >= 0)
                    {
                        continue;
                    }

                    int nID = ConstDataUtil.FullToHalf(Cre.FullID);
                    bool bGet = GetDicPassive.ContainsKey(nID);
                    if (!bGet)
                    {
                        continue;
                    }

                    List<int> ListPSIDS = GetDicPassive[nID];
                    if (ListPSIDS == null)
                    {
                        continue;
                    }
                    if (ListPSIDS.Count <= 0)
                    {
                        continue;
                    }
                    if (Cre.PassiveSkillList == null)
                    {
                        continue;
                    }
                    Cre.PassiveSkillList.AddRange(ListPSIDS);
                    Cre.m_Attribute.m_listCacheSkillID.AddRange(Cre.PassiveSkillList);
                }
            }
        }

        public void AddPartyCombineSkill(Creature.CCreature Cre, 
            Dictionary<int, List<int>> GetDicPassive)
        {
            if (GetDicPassive == null)
            { return; }

            if (Cre == null)
            {
                return;
            }

            int nID = ConstDataUtil.FullToHalf(Cre.FullID);            
            bool bGet = GetDicPassive.ContainsKey(nID);
            if (!bGet)
            {               
                return;
            }

            List<int> ListPSIDS = GetDicPassive[nID];
            if (ListPSIDS == null)
            {
                return;
            }
            if (ListPSIDS.Count <= 0)
            {
                return;
            }
            if (Cre.PassiveSkillList == null)
            {
                return;
            }
            Cre.PassiveSkillList.AddRange(ListPSIDS);
            Cre.m_Attribute.m_listCacheSkillID.AddRange(Cre.PassiveSkillList);
        }

        //召喚角色

        public virtual bool CallMob(long nCallCreID, int nFullID, int nNum)
        {
            if (nFullID <= 0 || nNum <= 0)
            {
                return false;
            }

            long nNewSeqID = m_nNewMobID - 10000;
            float fRadius = 5f;

            float fAngle = 0f;
            DnmAIStateMachine ActAI = GetAIMachine(nCallCreID);
            if (ActAI == null)
            {
                return false;
            }
            Creature.CCreature Cre = ActAI.MyCreature;
            if (Cre == null)
            {
                return false;
            }
            if (nNum > 0)
            {
                fAngle = 360/nNum;
            }
            for (int i = 0; i < nNum; i++)
            {
                nNewSeqID -= 1;
                bool bOk = Singleton<DnmAIModule>.Instance.InitMob(nNewSeqID, nFullID,
                    true, Cre.Team, 2, null);
                if (bOk)
                {
                    Creature.CCreature CalledCre = Singleton<DnmAIModule>.Instance.GetCreature(nNewSeqID);
                    if (CalledCre != null)
                    {
                        if (CalledCre.m_Attribute != null)
                        {
                            Vector3 vResetPos = ComMethod.RotatePoint(
                                ActAI.m_vAtkPos, fAngle * i,
                               new Vector3(ActAI.m_vAtkPos.x + fRadius, 0, ActAI.m_vAtkPos.z)
                               );
                            CalledCre.m_Attribute.m_vCurPos = vResetPos;
                        }

                        bool bCreate = Singleton<DnmAIModule>.Instance.CreateActor((int)nNewSeqID,
                                CalledCre, true, true);
                        if (bCreate)
                        {
                            DnmAIStateMachine AIMachine = Singleton<DnmAIModule>.Instance.GetAIMachine(
                                nNewSeqID);
                            if (AIMachine != null)
                            {
                                AIMachine.SwitchState(DnmAISTATE.e_STATE_START);
                                GameObject objFX = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>("FX_JOYIN_SMOKE");
                                if (AIMachine.m_Behaviour != null && objFX != null)
                                {
                                    AIMachine.m_Behaviour.ShowFX(objFX, FxType.FxCastOut, 4f);
                                    if (AIMachine.CurState != null)
                                    {
                                        AIMachine.CurState.Start();
                                        AIMachine.OnNotify(1, 0, 0, 0f);
                                    }
                                }
                            }
                        }
                    }

                }

                m_nNewMobID = nNewSeqID;
            }

            return true;
        }
        //<summary>
        //產生複製角色，而不是召喚物
        //</summary>
        public virtual List<long> CloneModel(
            long nCallCreID,
            int nNum,
            float fAttrScale,
            float fModelScale,
            float fR
            )
        {
            if (nNum <= 0)
            {
                return null;
            }

            long nNewSeqID = nCallCreID > 0 ? m_nNewActorID + 1000 : m_nNewMobID - 10000;
            float fAngle = 0f;
            DnmAIStateMachine ActAI = GetAIMachine(nCallCreID);
            if (ActAI == null)
            {
                return null;
            }
            Creature.CCreature Cre = ActAI.MyCreature;
            if (Cre == null)
            {
                return null;
            }

            CardItem ExistCard = null;
            if (Cre.ServerData != null)
            {
                ExistCard = CardItem.CreateCardItem(Cre.ServerData.CardInfo, Cre.ServerData.CardType);
            }

            if (nNum > 0)
            {
                fAngle = 360 / nNum;
            }

            List<long> ListNewID = 
                new List<long>();
            for (int i = 0; i < nNum; i++)
            {
                nNewSeqID = nCallCreID > 0 ? nNewSeqID + 1 : nNewSeqID - 1;
                bool bOk = false;
                bool bJoingame = false;
                bool bAddScene = false;
                if (nNewSeqID > 0)
                {
                    if (ExistCard != null && ExistCard.CardInfo != null) 
                    {
                        ExistCard.BattleGameUniqueID = (int)nNewSeqID;
                    }
                   
                    CActor Player =  Singleton<DnmAIModule>.Instance.InitActor((int)nNewSeqID,
                        ExistCard, ActAI.CurPos, true);
                    if (Player == null)
                    {
                        continue;
                    }
                    bOk = true;
                    bJoingame = true;
                    bAddScene = true;
                    m_nNewActorID = nNewSeqID;
                }
                else
                {
                    if (Cre is CPVPMob)
                    {
                        if (ExistCard != null && ExistCard.CardInfo != null) 
                        {
                            ExistCard.BattleGameUniqueID = (int)(-nNewSeqID);
                        }

                        bOk = Singleton<DnmAIModule>.Instance.InitPVPRival((int)(-nNewSeqID),
                        ExistCard, ActAI.CurPos, true);
                    }
                    else
                    {
                        bOk = Singleton<DnmAIModule>.Instance.InitMob(nNewSeqID, Cre.FullID,
                        true, Cre.Team, 2, null);
                    }
                    m_nNewMobID = nNewSeqID;
                }

                if (bOk)
                {
                    Creature.CCreature CalledCre = Singleton<DnmAIModule>.Instance.GetCreature(nNewSeqID);
                    if (CalledCre != null)
                    {
                        if (CalledCre.m_Attribute != null)
                        {
                            Vector3 vResetPos = ComMethod.RotatePoint(
                                ActAI.CurPos, fAngle * i,
                               new Vector3(ActAI.CurPosX + fR, 0, ActAI.CurPosZ)
                               );
                            CalledCre.m_Attribute.m_vCurPos = vResetPos;
                            CalledCre.IsCloneModel = true;

                            CalledCre.m_BaseData.n_ATK = (int)Math3d.RoundF(CalledCre.m_BaseData.n_ATK *fAttrScale,2f);
                            CalledCre.m_BaseData.n_DEF = (int)Math3d.RoundF(CalledCre.m_BaseData.n_DEF * fAttrScale, 2f);
                            CalledCre.m_BaseData.n_MaxHP = (int)Math3d.RoundF(CalledCre.MaxHP * fAttrScale, 2f);
                            CalledCre.HP = CalledCre.MaxHP;

                            if (CalledCre.IsDead() && CalledCre.m_Attribute != null)
                            {
                                CalledCre.m_Attribute.m_bDead = false;
                            }
                            //強制使用特定AI行為。
                            if (nNewSeqID <= 0)
                            {                               
                                CalledCre.AIAction = Singleton<DnmFightModule>.Instance.m_nCloneActionAI;
                                CalledCre.AIChange = 0;

                                if (CalledCre.m_Attribute != null)
                                {
                                    CalledCre.m_Attribute.m_SpecialAtk = null;
                                    CalledCre.m_Attribute.m_listSkillData.Clear();
                                }

                            }
                            else
                            {
                                CalledCre.AutoAI = true;
                                CalledCre.AIAction = Singleton<DnmFightModule>.Instance.m_nCloneActionAI;
                                CalledCre.AIChange = 0;

                                if (CalledCre.m_Attribute != null)
                                {
                                    CalledCre.m_Attribute.m_SpecialAtk = null;
                                    CalledCre.m_Attribute.m_listSkillData.Clear();
                                }
                            }
                        }
                     
                        bool bCreate = Singleton<DnmAIModule>.Instance.CreateActor((int)nNewSeqID,
                                CalledCre, true, true);
                        if (bCreate)
                        {
                            DnmAIStateMachine AIMachine = Singleton<DnmAIModule>.Instance.GetAIMachine(
                                nNewSeqID);
                            if (AIMachine != null)
                            {
                                float fRate = CalledCre.m_BaseData.f_MODEL_RATE * fModelScale;
                                TweenScale.Begin(AIMachine.m_ActorObj, 0.1f, Vector3.one * fRate);
                                TimerBar HpBar = null;
                                if (CalledCre.ID > 0)
                                {
                                    HpBar = Attach_HP_BAR(AIMachine.m_ActorObj, "HP_BAR_ACTOR",
                                            Singleton<DnmAIModule>.Instance.m_fModelBaseScale * fRate
                                            );
                                }
                                else
                                {
                                    HpBar = Attach_HP_BAR(AIMachine.m_ActorObj, "HP_BAR_MOB",
                                            Singleton<DnmAIModule>.Instance.m_fModelBaseScale * fRate
                                    );
                                }
                                                              
                                if (HpBar != null)
                                {
                                    Vector3 vLocalScale = HpBar.m_BarObj.transform.localScale;
                                    if (NGUITools.GetActive(Singleton<DnmAIModule>.Instance.m_3DCamera.gameObject))
                                    {
                                        HpBar.m_BarObj.transform.localScale = vLocalScale * 1.5f;
                                    }
                                    else
                                    {
                                        HpBar.m_BarObj.transform.localScale = vLocalScale * 2f;
                                    }
                                }
                                AIMachine.m_Behaviour.m_Behaviour.m_LifeBar = HpBar;
                               

                                //顯示hp條正面
                                if (HpBar != null && HpBar.m_BarObj)
                                {
                                    HpBar.m_fDenominator = CalledCre.MaxHP;
                                    AIMachine.m_Behaviour.m_Behaviour.m_HPBarTrans = HpBar.m_BarObj.transform;
                                }
                                
                                ListNewID.Add(nNewSeqID);
                               
                                AIMachine.SwitchState(DnmAISTATE.e_STATE_START);
                                GameObject objFX = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>("FX_JOYIN_SMOKE");
                                if (AIMachine.m_Behaviour != null && objFX != null)
                                {
                                    AIMachine.m_Behaviour.ShowFX(objFX, FxType.FxCastOut, 4f);
                                }
                                
                                if (bJoingame)
                                {
                                    Actor3DUpgradeInfo Act3D = AIMachine.m_ActorObj.GetComponent<Actor3DUpgradeInfo>();
                                    if (Act3D != null)
                                    {
                                        //染上藍色
                                        Act3D.NormalColor = new Color(0,0,1, 0.8f);
                                        TweenColor Colorer = UITweener.Begin<TweenColor>(AIMachine.m_ActorObj, 0.5f);
                                        if (Colorer != null)
                                        {
                                            Colorer.Mat = Act3D.ActorMaterial;
                                            Colorer.from = Act3D.NormalColor;
                                            Colorer.to = Act3D.NormalColor;
                                        }
                                    }
                                }

                                if (bAddScene)
                                {
                                    AIMachine.m_Behaviour.RemoveListenEvent(AIMachine.m_ActorObj);
                                }

                                if (AIMachine.CurState != null)
                                {
                                    AIMachine.CurState.Start();
                                    AIMachine.OnNotify(1, 0, 0, 0);
                                }
                            }
                        }
                    }

                }
            }

            return ListNewID;
        }

        public void TimeToWin()
        {
            int nCnt = Singleton<DnmAIModule>.Instance.AliveMobNum;
            if (nCnt > 0)
            {
                return;
            }
            
            Singleton<BattleUIController>.Instance.OnRefreshFastForward(0);
            GroupSwitchState(1, DnmAISTATE.e_STATE_WIN);
        }

        /**
         * 取得AIChange鏈上所有會用到的技能ID
         * @param nAIChangeFullID:AIChange全切換索引
         */
        public List<int> GetAIChangeSkill(int nAIChangeFullID)
        {
            if (nAIChangeFullID <= 0)
            {
                return null;
            }

            int nMaxLoop = 10000;
            int nNewKey = nAIChangeFullID;
            List<int> ListAIChange = new List<int>();
            List<int> ListArrived = new List<int>();
            for (int i = 0; i < nMaxLoop; i++)
            {
                var FoundData = ConstDataUtil.GetRowData<AICHANGE>(nNewKey);
                if (FoundData == null)
                {
                    break;
                }
                ListArrived.Add(nNewKey);

                int nFoundKey = FoundData.n_X;
                if (nFoundKey > 0)
                {
                    var FoundData2 = ConstDataUtil.GetRowData<SKILL_DATA>(nFoundKey);
                    if (FoundData2 != null)
                    {
                        ListAIChange.Add(nFoundKey);
                    }
                }

                nFoundKey = FoundData.n_Y;
                if (nFoundKey > 0)
                {
                    var FoundData2 = ConstDataUtil.GetRowData<SKILL_DATA>(nFoundKey);
                    if (FoundData2 != null)
                    {
                        ListAIChange.Add(nFoundKey);
                    }
                }

                int nConvert = FoundData.n_NCHANGE;
                if (nConvert <= 0)
                {
                    break;
                }

                nConvert = ConstDataUtil.HalfToFull(nConvert, 61);
                if (ListArrived.Contains(nConvert))
                {
                    break;
                }

                nNewKey = nConvert;
            }

            ListArrived = null;
            return ListAIChange;
        }

        public virtual bool InitActorModel(
            int nIndex,
            CardItem ServerCardData,
            Vector3 vPos,
            bool bJoinGame)
        {
            CActor NewCAct = InitActor(nIndex, ServerCardData, vPos, bJoinGame);
            bool bCreate = CreateActor(nIndex, NewCAct, bJoinGame, true);
            if (bCreate == true)
            {
                m_PlayerNum++;

                if (NewCAct.IsDead())
                {
                    DnmAIStateMachine ActAI = GetAIMachine(NewCAct.ID);
                    if (ActAI != null && ActAI.MyCreature != null)
                    {
                        m_nDeadPlayer++;
                        NewCAct.JoinGame = false;
                        NGUITools.SetActive(ActAI.m_ActorObj, false);
                    }
                }
            }

            return true;
        }

        public void AddGroundEventListener(GameObject gameObject)
        {
            UIEventListener.Get(gameObject).onClick += OnGroundClick;
        }

        public void AddBackgroundEventListener(GameObject gameObject)
        {
            UIEventListener.Get(gameObject).onClick += OnBackgroundClick;
        }

        public void OnGroundClick(GameObject groundObject)
        {
            if (Singleton<PlayCtrller>.Instance.m_n64SelectID > 0)
            {
                if (Singleton<PlayCtrller>.Instance.m_SelectActorObj == null)
                {
                    Debug.LogError("<color=red>Can't find m_SelectActorObj(m_n64SelectID=" +
                        Singleton<PlayCtrller>.Instance.m_n64SelectID + ".</color>");
                    return;
                }
                DnmAIStateMachine ActAI = GetAIMachine(Singleton<PlayCtrller>.instance.m_n64SelectID);
                if (ActAI == null || ActAI.m_Behaviour == null)
                {
                    Debug.LogError("<color=red>Can't find DnmAIStateMachine(m_n64SelectID=" +
                        Singleton<PlayCtrller>.Instance.m_n64SelectID + ".</color>");
                    return;
                }
                if (ActAI.MyCreature == null || ActAI.MyCreature.IsDead())
                {
                    return;
                }
                if (ActAI.m_SendAtkCmd != null)
                {
                    ActAI.m_SendAtkCmd.HitType = 99;
                    ActAI.m_Behaviour.DoCmd(ActAI.m_SendAtkCmd);
                }

                Singleton<PlayCtrller>.Instance.m_n64MoveID = Singleton<PlayCtrller>.Instance.m_n64SelectID;

                Vector3 vHitTouchPos = UICamera.lastHit.point;
                if (UICamera.lastHit.collider != null &&
                    UICamera.lastHit.collider.gameObject.layer != gameObject.layer)
                {
                    vHitTouchPos = Actor3DBehaviour.FixHitScreenToWorldPoint(UICamera.currentTouch.pos);
                }
                vHitTouchPos.y = 0;

                Vector3 vPos = vHitTouchPos;
                Vector3 vDragPos = Actor3DBehaviour.FixedTouchPoint(
                    Singleton<PlayCtrller>.Instance.m_SelectActorObj.transform.localPosition, vPos);
                NGUITools.SetActive(Singleton<PlayCtrller>.Instance.m_DragMoveTarget, true);
                Singleton<PlayCtrller>.Instance.m_MoveTargetTrans.localPosition = vDragPos;
                Actor3DBehaviour.MoveToDragPos(Singleton<PlayCtrller>.Instance.m_DragMoveTarget);

                ActorMoveCommand MoveCmd = new ActorMoveCommand()
                {
                    commandType = ActorCommandType.Move,
                    targetPosition = new Vector2(vDragPos.x, vDragPos.z)
                };

                ActAI.m_Behaviour.DoCmd(MoveCmd);
            }
        }

        public void OnBackgroundClick(GameObject backgroundObject)
        {
            if (Singleton<PlayCtrller>.Instance.m_n64SelectID > 0)
            {
                if (Singleton<PlayCtrller>.Instance.m_SelectActorObj == null)
                {
                    Debug.LogError("<color=red>Can't find m_SelectActorObj(m_n64SelectID=" +
                        Singleton<PlayCtrller>.Instance.m_n64SelectID + ".</color>");
                    return;
                }
                DnmAIStateMachine ActAI = GetAIMachine(Singleton<PlayCtrller>.instance.m_n64SelectID);
                if (ActAI == null || ActAI.m_Behaviour == null)
                {
                    Debug.LogError("<color=red>Can't find DnmAIStateMachine(m_n64SelectID=" +
                        Singleton<PlayCtrller>.Instance.m_n64SelectID + ".</color>");
                    return;
                }
                if (ActAI.MyCreature == null || ActAI.MyCreature.IsDead())
                {
                    return;
                }
                if (ActAI.m_SendAtkCmd != null)
                {
                    ActAI.m_SendAtkCmd.HitType = 99;
                    ActAI.m_Behaviour.DoCmd(ActAI.m_SendAtkCmd);
                }

                Singleton<PlayCtrller>.Instance.m_n64MoveID = Singleton<PlayCtrller>.Instance.m_n64SelectID;

                Vector3 vHitTouchPos = new Vector3(UICamera.lastHit.point.x,
                    0f,   
                    UICamera.lastHit.point.z);
                Vector3 vPos = vHitTouchPos;
                Vector3 vDragPos = Actor3DBehaviour.FixedTouchPoint(
                    Singleton<PlayCtrller>.Instance.m_SelectActorObj.transform.localPosition, vPos);
                NGUITools.SetActive(Singleton<PlayCtrller>.Instance.m_DragMoveTarget, true);
                Singleton<PlayCtrller>.Instance.m_MoveTargetTrans.localPosition = vDragPos;
                Actor3DBehaviour.MoveToDragPos(Singleton<PlayCtrller>.Instance.m_DragMoveTarget);

                ActorMoveCommand MoveCmd = new ActorMoveCommand()
                {
                    commandType = ActorCommandType.Move,
                    targetPosition = new Vector2(vDragPos.x, vDragPos.z)
                };

                ActAI.m_Behaviour.DoCmd(MoveCmd);
            }
        }

        public bool IsEnableRunGameTimer()
        {
            if (m_RunGameTimer == null)
            {
                return false;
            }
            bool bEnableRunGameTimer = m_RunGameTimer.IsEnable();
            return bEnableRunGameTimer;
        }

        public void CameraTest(int nMode, int nFov)
        {
            bool bPad = false;

            Camera TCam = Singleton<DnmAIModule>.Instance.m_3DCamera;
            if (NGUITools.GetActive(TCam.gameObject) == false)
            {
                TCam = Singleton<DnmAIModule>.Instance.m_PadCamera;
                bPad = true;
            }

            Vector3 vPosition = TCam.gameObject.transform.localPosition;
            Vector3 vAngle = new Vector3(15f, 0f, 0f);
            float fFFF = 500f;
            if (nMode <= 0)
            {
                nFov = 15;
                if (bPad)
                {
                    vPosition.x = 0f;
                    vPosition.y = 38.52367f;
                    vPosition.z = -131.81f;

                    Actor3DBehaviour.m_VwPadU = 0.63f;
                    Actor3DBehaviour.ms_fPadMaxZ = 168f;
                    Actor3DBehaviour.ms_fPadMinZ = 120f;
                }
                else
                {
                    vPosition.x = 0f;
                    vPosition.y = 30f;
                    vPosition.z = -100f;

                    Actor3DBehaviour.m_VwPhoneU = 0.63f;
                    Actor3DBehaviour.m_VwPhoneD = 0.085f;

                    Actor3DBehaviour.ms_fPhMaxZ = 132f;
                    Actor3DBehaviour.ms_fPhMixZ = 85f;
                }
            }
            else
            {
                if (bPad)
                {
                    vPosition.x = 0f;
                    vPosition.y = 76f;
                    vPosition.z = -150f;
                    vAngle.x = 25f;
                    fFFF = 1000f;

                    Actor3DBehaviour.m_VwPadU = 0.63f;
                    Actor3DBehaviour.ms_fPadMaxZ = 195f;
                    Actor3DBehaviour.ms_fPadMinZ = 150f;
                }
                else
                {
                    vPosition.x = 0f;
                    vPosition.y = 50f;
                    vPosition.z = -100f;
                    vAngle.x = 25f;
                    fFFF = 1000f;

                    Actor3DBehaviour.m_VwPhoneU = 0.75f;
                    Actor3DBehaviour.m_VwPhoneD = 0.25f;

                    Actor3DBehaviour.ms_fPhMaxZ = 138f;
                    Actor3DBehaviour.ms_fPhMixZ = 100f;
                }
            }

            TCam.gameObject.transform.localPosition = vPosition;
            Quaternion CameraAngle = TCam.gameObject.transform.localRotation;
            CameraAngle.eulerAngles = vAngle;
            TCam.gameObject.transform.localRotation = CameraAngle;

            Camera FoundCam = TCam.gameObject.GetComponent<Camera>();
            if (FoundCam != null)
            {
                FoundCam.farClipPlane = fFFF;
                FoundCam.fieldOfView = nFov;
            }
        }
        //依百分比調整所有角色模型大小
        public void ModelS(int nScale)
        {
            float f = (float) nScale * 0.01f;
            if(f <= 0.0f)
            {
                f = 1f;
            }
            Singleton<DnmAIModule>.Instance.m_fModelBaseScale = f;
            for (int i = 0; i < Singleton<DnmAIModule>.Instance.m_ListInitCre.Count; i++)
            {
                Creature.CCreature FoundCre = Singleton<DnmAIModule>.Instance.m_ListInitCre[i];
                if (FoundCre == null)
                {
                    continue;
                }
                int n_MODEL_RATE = 100;
                if (FoundCre is CActor)
                {
                    n_MODEL_RATE = (FoundCre as CActor).m_ConstData.n_MODEL_RATE;
                }
                else if (FoundCre is CPVPMob)
                {
                    n_MODEL_RATE = (FoundCre as CPVPMob).m_ConstData.n_MODEL_RATE;
                }
                else if (FoundCre is CMob)
                {
                    n_MODEL_RATE = (FoundCre as CMob).m_ConstData.n_MODEL_RATE;
                }
                FoundCre.m_BaseData.f_MODEL_RATE = (n_MODEL_RATE * 0.01f )* Singleton<DnmAIModule>.Instance.m_fModelBaseScale;
                float f_Rate = FoundCre.m_BaseData.f_MODEL_RATE;
                DnmAIStateMachine FoundMachine = Singleton<DnmAIModule>.Instance.GetAIMachine(FoundCre.ID);
                if (FoundMachine != null)
                {

                    FoundMachine.m_ActorObj.transform.localScale =
                        new Vector3(f_Rate,f_Rate,f_Rate);
                }
            }
        }


    }
}

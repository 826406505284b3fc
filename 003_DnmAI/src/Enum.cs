using System;

/// <summary>
/// 異常狀態
/// </summary>
public enum AI_LINK
{
	e_None = 0,
	e_Finish,
	e_Fail,
	e_TimeOut
};

public enum AICmd
{
	/// <summary>
	/// Entries after None count up from 1, so the numbers in their comments are one lower than
	/// their enum values.
	/// </summary>
	None = 0,
	UseOwnSkill, //0 負擔使用技能 
	UseOwnSkillForSelf, //1 負擔對自己使用技能 
	RandHateTarget, //2 任意選仇恨目標
	RandMyFactionTarget, //3 任意選相同陣營目標
	Escape, //4 逃跑
	Idle, //5 待機
	ResetHateValue, //6 重設仇恨值
	CallMob, //7 叫小怪
	RandHateTarPosSkill, //8 任意選仇恨目標並對他位置使用技能
	NormalAtkFindNear, //9 自動選取附近目標普通攻擊
	UseOwnSkillFindNear, //10 自動選取附近目標使用技能
	GetPosToUseSkill, //11 領取計算出的位置並用此位置施技
	FindRoleUseSkill, //12 自動選取附近角色目標&最近目標施放技能
	FindBossUseSkill, //13 自動選取附近Boss目標施放技能
	RandTarDirUseSkill, //14 自動選取附近角色目標&最近目標並往目標方位施技
	FocusRandTar, //15 focus自動隨機選取的目標
	FocusTarFirst, //16 focus選取目標一次
	HPLessHateUseSkill, //17 對仇恨目標中血最低者使用
	HPLessFriendUseSkill, //18 對友軍中血最低者使用
	RandHPLessUseSkill, //19 隨機仇恨目標中選取血量最低名中的,對其使用
	RandHPGreatUseSkill, //20 隨機仇恨目標中選取血量最低的前n名中的,對其使用
	GetTarPosToUseSkill, //21 領取目標的位置並用此位置施技
	NormalAtk = 99, //普通攻擊
	/// <summary>
	/// Explicit values from 1001 sit apart from the sequential block, so new sequential members
	/// cannot collide with them.
	/// </summary>
	RadiusScan = 1001, // 1001 鎖最近目標於背扎半跡集株
	DoFailLink = 1002, // 1002
	FirstHateTarget = 1003, // 1003 鎖定仇恨第一位
	TimeOutChange = 1004, // 1004 倒數時間到執行技
}

public enum AICond
{
	None = 0,
	/// <summary>
	/// As in AICmd, the comment indices run one below the enum values.
	/// </summary>
	RandX, // 0.機率%
	MyHpLessEq, //1.自己血量低於%
	MyHpGreatEq, //2.自己血量高於%
	TarHpLessEq, //3.攻擊目標血量低於%
	TarHpGreatEq //4.攻擊目標血量高於%
}

public enum AI_TIMER
{
	e_No = 0,
	e_MobRecover,
	e_Idle,
	e_AICmd
}

public enum ARMOR
{
	eHeavy = 1,
	eLight,
	eCloth
}

public enum ActorAnimation
{
	/// <summary>
	/// Order sets the values; Count equals the number of members before it, so new animations go
	/// before NONE.
	/// </summary>
	RDY,
	RUN,
	RUN0,
	RUN1,
	ATK,
	ATK0,
	ATK1,
	BAN,
	CRI,
	DZY,
	CST,
	SKL0,
	SKL1,
	SKL2,
	WIN,
	DRA0,
	DRA1,
	DRA2,
	DRA3,
	NONE,
	Count,
}

public enum ActorCommandType
{
	Born = 0,
	Idle,
	Stop,
	Move,
	NormalAttack,
	SkillAttack,
	CutInSkill, //觸發技
	UseItem,
	Buff,
	Dead,
	Win,
	Casting,
	Dizzy,
	Assult,
	Teleport,
	TipRangeForTeach,
}

public enum ActorDir
{
	Left,
	Right
}

public enum AssetType
{
	BYTES = 0,
	TEXT = 1,
	ASSET_BUNDLE = 2,
	TEXTURE = 3,
	AUDIO_CLIP = 4,
	AUDIO_CLIP_STREAM = 5,
	UNITY_ASSET = 6,
}

public enum AttributeType
{
	/// <summary>
	/// Single-bit values so attributes can be combined and tested as flags.
	/// </summary>
	FIRE = 1 << 0, // 0000 0001 火
	WATER = 1 << 1, // 0000 0010 水
	WIND = 1 << 2, // 0000 0100 木
	EARTH = 1 << 3, // 0000 1000 土
	LIGHT = 1 << 4, // 0001 0000 聖
	DARK = 1 << 5 // 0010 0000 闇
}

public enum AudioChannelType
{
	BGM,
	SoundFX,
	Voice,
	Music = BGM,
	Fx = SoundFX,
}

public enum AutoCmd
{
	None = 0,
	NearEnemy, //最近敵人
	FarEnemy, //最遠敵人
	RandomAtkEnemy, //隨機攻擊目標
	EnemyTargetHP,
	FindBoss, //找BOSS
	FindKnight, //找輕裝職
	FindFighter,
	FindMaster,
	FindPriest,
	FindMagicArea, //找有加屬性區域
	FindEnemyHP, //找血量最低敵人
	FindManyAtk, //找附近一起攻擊
	FindKnightTarget, //找輕戰士的目標
	FindFighterTarget, //找重戰士的目標
	FindMasterTarget, //找技能者的目標
	FindRandomEnemy, //隨機任何生物
	HPLessFriend, //最少血友方
	BossTarget, //Boss的目標
	Random, //實現awakeable隨機目標
	LowLV, //實現awakeable最低等級
}

internal enum AutoRunTime
{
	eCdEnd = 1,
	eDuration = 2,
	ePerHP = 3,
	eManyEnemy = 4,
	eTargetBoss = 5
}

public enum BEATBACK_TYPE
{
	eNone = 0,
	eBeatBack, //可被擊退
	eDontBack //不可被擊退
}

public enum BattleDramaType
{
	Opening,
	Ending,
}

public enum BattleType
{
	Normal = 1,
	Activity = 2,
	Living = 3,
	PVP = 4,
	ASSIST = 5
}

/// <summary>
/// 卡片生育登場時地區
/// </summary>
public enum BornArea
{
	InSide1 = 1, //場面內1
	InSide2, //場面內2
	InSide3, //場面內3
	InSide4, //場面內4
	InSide5, //場面內5
	InSide6, //場面內6
	OutSide1 = 7, //場面外1
	OutSide2, //場面外2
	OutSide3, //場面外3
	OutSide4, //場面外4
	OutSide5, //場面外5
	OutSide6, //場面外6
	BackJump1 = 13, //後方跳躍1
	BackJump2, //後方跳躍2
	BackJump3, //後方跳躍3
	FrontJump1 = 16, //前方跳躍1
	FrontJump2, //前方跳躍2
	FrontJump3, //前方跳躍3
	SuddenPt1 = 30, //突發點座標1 
	AssistPt1 = 40, //救援發生點 
	SupportPt = 50 //軍師skill召喚
}

public enum BossType
{
	eScene = 0,
	eSuddenEvent = 1,
	eAssist = 2
}

/// <summary>
/// 回合制的技能效果	ex.SAveSkillEffect表中effId
/// </summary>
public enum BuffType
{
	eNone = 0,
	eEffectDirect,
	eEffectOverTime,
	eEffectKeep = 4,
	/// <summary>
	/// The flag names the buff code tests with: direct (瞬間), over time (持續) and state (狀態),
	/// the same bits as the three kinds above.
	/// </summary>
	BuffTypeDirct = eEffectDirect,
	BuffTypeOverTime = eEffectOverTime,
	BuffTypeBuff = eEffectKeep
}

public enum CacheRes
{
	eGameObject = 1,
	eAudioClip = 2
}

/// <summary>
/// 卡片列表視窗類型
/// </summary>
public enum CardListType
{
	Default,
	Select,
	Sell,
	Fusion,
	Evolve,
	Agent,
	ChangeSkill,
	AssignSkill,
	FusionMaterial,
	EvolveMaterial,
	Strngthen,
	MAX,
}

public enum CardSortType
{
	LEVEL = 0,
	TYPE = 1,
	HP = 2,
	ATTACK = 3,
	DEFENCE = 4,
	COST = 5,
	RARE = 6,
	NO = 7,
	ATTRIBUTE = 8,
	/// <summary>
	/// Count is 9 and MAX is 10; new sort keys must go before Count.
	/// </summary>
	Count,
	MAX,
}

public enum CardState
{
	IDLE,
	SUB_PARTY,
	MAIN_PARTY
}

public enum ClickType
{
	Select,
	Cancel
}

public enum ComicBlockState
{
	Locked,
	Unlock,
	Readed
}

public enum ComicType
{
	Type1 = 1,
	Type2,
	Type3,
	Type4,
	Type5,
	Type6,
	Type7,
	Type8
}

internal enum CriticalType
{
	NormalHit = 0,
	CriticalHit,
	Miss,
	AddBuff,
	DelBuff
}

public enum DROP_RULE
{
	/// <summary>
	/// eNone is -1, and 0 is not a member.
	/// </summary>
	eNone = -1,
	eNormal = 1,
	eHPMoney = 2
}

/// <summary>
/// 畫面有關係的值 ex,顏色,時間
/// </summary>
public enum DataState
{
	// D  動畫係
	eBefore,
	eAfter
}

public enum DnmAISTATE
{
	e_STATE_NONE = -1,
	e_STATE_START = 0,
	e_STATE_WAIT = 1,
	e_STATE_FIND = 2,
	e_STATE_MOVE = 3,
	e_STATE_FIGHT = 4,
	e_STATE_ESCAPE = 5,
	e_STATE_LEAVE = 6,
	e_STATE_BEATBACK = 7,
	e_STATE_END = 8,
	e_STATE_WIN = 9,
	e_STATE_SUPP_START = 10,
	/// <summary>
	/// Each machine registers one find state under its own name; they share e_STATE_FIND, so a
	/// switch to e_STATE_FIND reaches whichever find state the machine has.
	/// </summary>
	e_STATE_FIND_TARGET = e_STATE_FIND,
	e_STATE_FIND_NEAR_ENEMY = e_STATE_FIND,
	e_STATE_FIND_NEAR_ENEMY_AUTO = e_STATE_FIND,
	e_STATE_FIND_NEAR_CURE = e_STATE_FIND,
	/// <summary>
	/// The end state is the state of a dead unit (EAI_STATE.e_Dead).
	/// </summary>
	e_STATE_DEAD = e_STATE_END
}

public enum DramaShowType
{
	None = 0,
	Left,
	Right,
	Center
}

public enum DropType
{
	Gold,
	Item,
	Card,
	Fragment,
	AssistTreasureBox,
}

/// <summary>
/// 影響範圍
/// </summary>
public enum EffArea
{
	eNone = 0,
	eCircle,
	eRect
}

/// <summary>
/// 技能效果
/// </summary>
public enum Effect
{
	eNone = 0,
	eHP_PH_DT = 1,
	eRECOVER = 2,
	eLinkTrgEff = 3,
	eTeleport = 4,
	eCallMob = 6,
	eATK = 8,
	eDecHpPer = 9,
	eAddHpPer = 10,
	eTrgDecHP = 12,
	eTrgAddHP = 13, //觸發吸收傷害
	eShareDecHP = 14, //分攤一部分傷害給施放者
	eShareAddHP = 15, //按照傷害量回復
	eDelBuffStack = 18,
	eAddHate = 19,
	eClone = 27,
	/// <summary>
	/// 超越限界
	/// </summary>
	eREVIVAL = 99,
}

/// <summary>
/// 技能每回合都造成影響
/// </summary>
public enum EffectKeep
{
	eNone,
	eMaxHP,
	eATK,
	eDEF,
	ePerMaxHP,
	ePerATK,
	ePerDEF,
	/// <summary>
	/// 爆率
	/// </summary>
	eCRI,
	/// <summary>
	/// %爆率
	/// </summary>
	ePerCRI,
	/// <summary>
	/// 爆抗
	/// </summary>
	eAntiCRI,
	/// <summary>
	/// 命中率
	/// </summary>
	eHitRate,
	/// <summary>
	/// 迴避值
	/// </summary>
	eDodge,
	ePerHurt,
	ePerBeHurt,
	eDecRoleHurt,
	/// <summary>
	/// Set to 16 explicitly, which matches its implicit position, so inserting members above it
	/// would make two members share 16.
	/// </summary>
	eDecCardHurt = 16,
	eDecSkillHurt,
	eMoveSpeed,
	eScaleModel,
	eDizzy,
	eSilence,
	eResist,
	eMissAtkTimes,
	eTRIGGER_SKILL,
	eHoldHP,
	eLinkTrgEff,
	eClone,
	/// <summary>
	/// Values jump to 800 and 999; members before them keep consecutive numbering.
	/// </summary>
	eActSpeed = 800,
	eWEAK = 999
}

/// <summary>
/// 強化成功結果
/// </summary>
public enum EnhanceSuccessType : byte
{
	FAIL = 0,
	GOOD,
	EXCELLENT,
	SUPER
}

/// <summary>
/// 逃跑狀態
/// </summary>
public enum EscStatus
{
	None = 0,
	Exist = 1,
	Esc = 2,
	Dead = 3
}

public enum EscType
{
	None = 0,
	HP = 1,
	Avatar = 2,
	MobNum = 3,
	Assist = 4
}

public enum EventStatus
{
	Wait = 0,
	Run = 1,
	End = 2
}

public enum EventTrigger
{
	/// <summary>
	/// Bit flags, so one trigger mask can hold several events.
	/// </summary>
	eFromOnceEff = 1 << 0,
	eBuffOwnerDead = 1 << 1,
	eHitTarget = 1 << 2,
	eBeHit = 1 << 3,
	eHitAndCri = 1 << 4,
	eBeHitAndCri = 1 << 5,
	eTargetDead = 1 << 6,
	eTarDeadFromAtk = 1 << 7,
	/// <summary>
	/// Effect-attribute codes read with GetEffIntValue/GetEffFloatValue; they follow the BaseAttr
	/// keys (EffectKeep numbering), not the trigger bits above.
	/// </summary>
	eAttackPower = 2,		// 攻擊力 n_ATK
	eSAMTriggerCri = 7,		// 會心一擊率 n_CRI
	eAttackCri = 8,			// 會心一擊傷害比例 n_CRI_PROPORTION
	eTargetAvoidCri = 9,	// 會心一擊抵消 n_ANTICRTHIT
	eAttackOdds = 10,		// 命中率 n_HITRATE
	eAvoidOdds = 11,		// 閃躲 n_DODGE
	eSAMAtkBoost = 12,		// 依職業攻擊比例
	eDamageDown = 13,		// 依職業減傷
	eSAMDefBoost = 14,		// 依職業防禦修正
	eAtkDamageFix = 16,		// 傷害修正
	eGIVEN_HP_VALUE = 25	// 保留HP n_HoldHP
}

/// <summary>
/// 陣營
/// </summary>
public enum FACTION
{
	eNone = 0,
	eFriend = 1,
	eMob = 2,
	eEnemy = 4,
	eEnemyEx = 8,
	/// <summary>
	/// eNone is 0, so this equals eMob | eEnemy | eEnemyEx (14); eALL is 15.
	/// </summary>
	eNotActor = (eNone | eMob | eEnemy | eEnemyEx),
	eALL = (eFriend | eMob | eEnemy | eEnemyEx),
}

public enum FightResult
{
	eUnknow,
	eWin,
	eLose,
	eEqual
}

public enum FxSet
{
	nRunEsc = 1,
	nSkyFall = 2,
	nCleanMob = 3
}

public enum FxType
{
	FxCastLoop = 1,
	FxCastOut = 2,
	FxProjectile = 3,
	FxHit = 4,
	Fx2ndHit = 5,
	FxContinuous = 6,
	FxStatus = 7,
}

public enum ID_BattleUI
{
	Skill1 = 1,
	Skill2,
	SpSkill,
	Item1,
	Item2,
	Item3
}

public enum INTENSITY_FLAG
{
	ePass = 0,
	/// <summary>
	/// Rank bits for combining; ePass is 0, so it cannot be tested with a bitwise AND.
	/// </summary>
	eS = 1 << 0,
	eA = 1 << 1,
	eB = 1 << 2,
	eC = 1 << 3,
	eD = 1 << 4,
	eE = 1 << 5
}

/// <summary>
/// 道具視窗類型
/// </summary>
public enum ItemPanelMode
{
	COMMON = 0,
	EQUIPMENT_CHOICE,
	ENHANCE_BASE_CHOICE,
	ENHANCE_MATERIAL_CHOICE,
	SELL,
	MAX
}

public enum JoinType
{
	Default = 0,
	Jump = 1,
	Move = 2,
	SkyFall = 3,
}

public enum LocationType
{
	World,
	Area,
	Scene
}

/// <summary>
/// Values are powers of two in the same order as AttributeType, so the two can be matched bit for
/// bit.
/// </summary>
public enum MAGIC_AREA
{
	/// <summary>
	/// No attribute; 0 shares no bit with any area, so mask loops skip it.
	/// </summary>
	eNormal = 0,
	eFire = 1,
	eWater = 2,
	eTree = 4,
	eEarth = 8,
	eSaint = 16,
	eDark = 32
}

/// <summary>
/// 信箱排序類型
/// </summary>
public enum MailSortType
{
	/// <summary>
	/// 有獎勵優先
	/// </summary>
	HAVE_REWARD = 0,

	/// <summary>
	/// 新郵件優先
	/// </summary>
	NEW
}

/// <summary>
/// 材料類型
/// </summary>
public enum MaterialType
{
	ITEM,
	CARD
}
/// <summary>
/// 訊息類型
/// </summary>
public enum MsgType
{
	Sell,
	Enhance
}

public enum NOTIFY
{
	e_StartMachine = 1,
	e_StartJoinMob,
	e_StartBoss,
	e_GoToDie,
	e_StartBeatBack,
	e_StartJoinSupport,
	e_OnLoad,
}

public enum OvalTweenState
{
	CW, // 順時針
	CCW // 逆時針
}

public enum PauseType
{
	eUI = 1,
	eMachine
}

public enum ProjectileType
{
	StraightLine = 1,
	Parabolic,
	Static,
	Trail
}

///<summary> 
///回合制發動機率的時機 
///</summary> 
public enum QueryTiming
{
	eSTART = 0,
	eTURN
}

public enum RaidBonusIcon
{
	EXP = 1,
	GRADE
}

/// <summary>
/// 抽到稀有度
/// </summary>
public enum RareValue
{
	Rate,
	STAR3UP_NUM,
	STAR4UP_NUM,
	STAR5UP_NUM
}

public enum ReRoll
{
	NORMAL = 0,
	DIAMOND = 1,
	DIAMOND3X = 2,
	DIAMOND5X = 3,
}

/// <summary>
/// 角色狀態
/// </summary>
public enum RoleStatus
{
	None = 0,
	Run,
	CastSkill,
	Dead
}

public enum SCENE_MODULE_TYPE
{
	e_NONE = 0,
	e_GAME_WHOLE = 1,
	e_GAME_ROLE = 2,
	e_GAME_MOB = 3,
	e_GAME_GUEST = 4,
	e_GAME_BOSS = 5,
}

/// <summary>
/// 劇情狀態
/// </summary>
public enum ScenarioState : int
{
	LOCKED = 0,
	AVAILABLE = 1,
	CLEAR = 2,
}

public enum ScrollDirection
{
	Left,
	Right
}

public enum SearchBranch
{
	NEAR,
	BIG,
	EXCLUDE_MY_FACTION,
	ONLY_MY_FACTION
}

public enum SearchRange
{
	FAR,
	NEAR
}

/// <summary>
/// 伺服器流程派送給ServerService
/// </summary>
public enum ServerMsgCmd
{
	LoginSuccess_BeforeMainScene = 1,
	OnCharacterChanged = 2,
	UpdateSyncData = 3,
	OnCharacterExperienceGained = 4,
	All = 99
}

/// <summary>
/// 技能類型
/// </summary>
public enum SkillKind
{
	eNONE = 0,
	eNormal,
	eActive,
	eAwakenAble,
	eTriggered,
	eMAX,
}

public enum SrvCode
{
	eNONE = 0,
	eACCEPT,
	eBUSY,
	eWRONG_CMD
}

/// <summary>
/// Sprite翻轉類型
/// </summary>
public enum SrFlipType
{
	eNone,
	eHorizGtTarget,
	eOtherwise,
}

/// <summary>
/// 狀態結果
/// </summary>
public enum StatusResult
{
	eNONE = 0,
	eMISS,
	eSEL_HURT,
	eHURT,
	eHEAL,
	eErr
}

public enum SupportKind
{
	eMore_Time,
	eDecline_Level,
	eMore_Target_Hp,
	eMore_Friend_Hp,
	eMore_Target_Speed,
	eMore_Early_Call
}

/// <summary>
/// Plain ints rather than an enum, so they can be used without a cast.
/// </summary>
internal class SummaryEffectPro
{
	public static int HP = 1;
	public static int Atk = 2;
	public static int Def = 3;
}

/// <summary>
/// 目標
/// </summary>
public enum Target
{
	NONE = 0,
	SELF,
	ALL_ROLE,
	ALL_MOB,
	SUPPORT,
	ALL_CHARACTER,
	ONE_ROLE
}

public enum TextureMapper
{
	ePosX,
	ePosZ
}

/// <summary>
/// 行為事件觸發類別
/// </summary>
public enum TriggerType
{
	/// <summary>
	/// Bit flags so one mask can hold several triggers.
	/// </summary>
	On_Start_Encounter = 1 << 0,
	On_Join_Mob = 1 << 1,
	On_Start_Boss = 1 << 2,
	On_Role_To_Die = 1 << 3,
	On_Start_Beat_Back = 1 << 4 //擊退
}

public enum TutorialSchedule
{
	Tutorial_01,
}

public enum TutorialTime
{
	AccountCreated,
	AfterFirstStage,
	BeforeMainScene
}

public enum UIAnimType
{
	eChgBtnColor,
	eETC,
	eMachineBoard,
	eMachineLight,
	eMAX
}

public enum UIStateID
{
	eBoss,
	ePause,
	eUI,
}

public enum VariableTarget
{
	MyHP = 1,
	TarTargetHP,
	TarTarget,
	FriendMinHP,
	OpponentNumber,
	GameTime,
	AssistEscapeType,
	UseSpell,
	NowDistance,
	CloseDistance,
	MaxDamageSpell,
	AvatarHP,
	Random,
}

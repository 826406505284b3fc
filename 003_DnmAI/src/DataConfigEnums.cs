/// <summary>
/// Numeric codes for game data: reward icons, roles, elements, buff stacks, skills, stages, teams,
/// targeting, UI screens and weapons. Some enums (ROLE_FLAG, SCHOOL_FLAG, ValidTargetFlag,
/// WeaponTypeEnum) use single-bit values, so members can be OR-ed together. The others hold fixed
/// codes with gaps. Members without an explicit value count up from the member before them, so
/// inserting or reordering one shifts every later value up to the next explicit value.
/// </summary>
public enum REWARD_ICON_TYPE
{
	None = 0,
	Item = 1,
	Gold = 2,
	Friend_Point = 3,
	Action_Point = 4,
	Diamond = 5,
	Card = 6,
	Exp = 7,
	PVP_Point = 8,
	Assist_Point = 9,
	GalleryFragment = 10
}
public enum ROLE_FLAG
{
	ePass = 0,
	eKnight = 1,
	eFighter = 2,
	eMaster = 4,
	ePriest = 8
}
public enum ROLE_TYPE
{
	eNone = 0,
	eKnight = 1,
	eFighter = 2,
	eMaster = 4,
	ePriest = 8,
	/// <summary>
	/// 15 is 1|2|4|8, so eALL has every single role bit set at once.
	/// </summary>
	eALL = 15
}
public enum RunMethod
{
	None,
	FlyUp,
	RunRight
}
public enum SCHOOL_FLAG
{
	ePass = 0,
	eFire = 1,
	eWater = 2,
	eTree = 4,
	eEarth = 8,
	eSaint = 16,
	eDark = 32
}
/// <summary>
/// These are not single bits: eFreeze 5 equals eDizzy 4 plus ePoison 1, so a value OR-ed from these
/// could not be told apart from eFreeze.
/// </summary>
public enum STACK_TYPE
{
	ePoison = 1,
	eBlood = 2,
	eDizzy = 4,
	eFreeze = 5,
	eSilence = 7,
	eSlow = 8,
	eWeak = 17,
	eMissAtkTimes = 111,
	eResist = 312,
	eTrgDecHP = 313
}
public enum SkillRes
{
	None = 0
}
public enum SkillType
{
	eNormalAtk,
	eGeneral,
	eLeader,
	eCutIn,
	ePassive,
	eTrigger,
	eActorTalent,
	ePlayerTalent,
	/// <summary>
	/// The names the battle code compares SKILL_DATA.n_SKILL_TYPE with: 2 is a slot (action)
	/// skill, 3 the special cut-in skill, 5 a skill fired automatically by a trigger. BloodSuck,
	/// a heal shown as drained life, has its own type after the others.
	/// </summary>
	ActionSkill = eLeader,
	/// <summary>
	/// These aliases share numbers with earlier members, so Enum.ToString on 2, 3 or 5 may return
	/// either name; compare values, not names.
	/// </summary>
	SpecialSkill = eCutIn,
	Auto = eTrigger,
	BloodSuck = 8
}
public enum StageState
{
	Lock,
	Avaiable,
	Clear
}
public enum StageType
{
	/// <summary>
	/// Numbering starts at 1, so Elite is 2, Activity 3 and Living 4, and a default of 0 names no
	/// member.
	/// </summary>
	Normal = 1,
	Elite,
	Activity,
	Living
}
public enum SuddenType
{
	None,
	EventMob,
	EventTimer,
	EventBox
}
public enum TEAM
{
	eLeader = 1,
	eFriend = 4,
	eSupport = 5
}
public enum TargetPoint
{
	eNone,
	eMyself,
	eCurTarget,
	eGround,
	eDirection
}
public enum UIName
{
	None,
	Title,
	MenuBar,
	InfoBar,
	HomeBar = 5,
	Loading,
	CheckBox,
	/// <summary>
	/// Main pins 100, so Gacha through MyItemDetail run from 101 to 108. Adding a member inside
	/// this run shifts the ones after it; for example, MyItemDetail would become 109.
	/// </summary>
	Main = 100,
	Gacha,
	SystemOption,
	ItemList,

	EquipmentDetail, // 아이템 상세보기
	MyEquipmentDetail, // 내 아이템 상세보기

	ItemDetail, // 아이템 상세보기
	CheckPopController,
	MyItemDetail, // 아이템 상세보기
	Territory = 110,
	CardDeail,
	MyCardDetail,
	CardList,
	CardFuncList,
	Gallery,
	GalleryDetail,
	ItemFuncList,
	EnhanceEquipment,
	CardFusion,
	WorldTree,
	ChangeLeaderSkill,
	Map,
	SceneList,
	Drama,
	Activity,
	CardEvolve,
	Party,
	BattlePrepare,
	SurvivalStage,
	SurvivalRewardList,
	PVP_MainPage,
	PVP_RankingList,
	PVP_DailyRewardList,
	PVP_GradeRewardList,
	PVP_RivalList,
	DevelopLab,
	UpgradeFacility,
	Castle,
	Workshop,
	/// <summary>
	/// This is pinned to 141, leaving 140 unused, and the run after it ends with VIP at 167.
	/// </summary>
	PVP_RankRewardList = 141,
	Pocket,
	PocketItemList,
	ComradeList,
	Social_MainPage,
	Social_FriendList,
	Social_InviteCode,
	Social_Search,
	Social_InviteList,
	Talent,
	Store,
	Bulletin,
	WorkshopList,
	Social_ComradeBrief,
	AwardFuncList,
	Achievement,
	AttendanceBook,
	Exchange_SerialNumber,
	Help,
	Setting,
	Mail,
	Mail_Content,
	Help_Sub,
	Help_Content,
	PayStore,
	StoreMessageBox,
	VIP,
	/// <summary>
	/// From 170 on, nothing is pinned, so a member inserted here renumbers every screen after it.
	/// </summary>
	AssistBattle_Main = 170,
	AssistBattle_Help,
	AssistBattle_Found,
	AssistBattle_Battle,
	Battle_Result,
	Chemistry,
	GetItemTip,
	ItemSold,
	BootDrama,
	TutorialDrama,
	HighLevelCardOrItemWarning,
	DOWNLOAD_ALL,
	SimpleCardDetail,
	MyFragmentDetail,
	SubActivity,
	PayStorePopup,
	SetInheritance,
	InheritAccount,
	TreasureHunt,
	CardStrengthen,
	EquipmentCheck,
	EquipmentCheckList,
	Transaction,
	ChangePlayerName,
	TransactionSuccess,
	AgeRequirement,
	TermsOfUse,
	GiveAPList,
    ActivityQuest,
	RetrieveAPList,
	GachaDetail,
	FacilityUpgradeList,
	BugReport,
	TreasureHuntTip,
	StageDropTip,
	SelectCheerCard
}
public enum UIOption
{
	/// <summary>
	/// The names match UIName's first four, but the numbers don't: Title is 0 here and 1 there, and
	/// HomeBar is 3 here and 5 there.
	/// </summary>
	Title,
	MenuBar,
	InfoBar,
	HomeBar
}
public enum ValidTargetFlag
{
	ePass = 0,
	eMyself = 1,
	eOtherSide = 2,
	eSameSide = 4,
	eAtkMe = 8,
	eMyselfTarNotMe = 16,
	eTalentPlayer = 32,
	eTalentActor = 64,
	eCauseTrgActor = 128
}
public enum VisibleMode
{
	e_TimeToHide,
	e_Infinity,
	e_Disable
}
public enum WeaponTypeEnum
{
	None,
	ONE,
	TWO,
	/// <summary>
	/// ONE 1, TWO 2, STA 4 and MAG 8 are single bits, and no member is 3.
	/// </summary>
	STA = 4,
	MAG = 8
}
/// <summary>
/// Its underlying type is short, not int.
/// </summary>
public enum enumCardGetStatus : short
{
	NONE,
	OLD,
	NEW
}

// The battle AI's and the buff system's enums and constants. Numbers follow the tables they are
// compared with (AI_COMBAT, SKILL_DATA, SKILL_EFFECT_*) and the keys BaseAttr and Enum.cs use.

/// <summary>
/// Timer keys of DnmAIStateMachine (AI_TIMER numbering).
/// </summary>
public class AIDefine
{
	public enum eTIMER
	{
		eMobRecover = 1,
		eIDLE_TIMER = 2,	// 閒置(表演)時間, 到時清掉 m_bIdle
		eAITIME = 3,		// AI 換命令的時間
	}
}

/// <summary>
/// Action values of AI_COMBAT.n_ACTION that the machine itself tests or sets.
/// </summary>
public enum AI_MACHINE
{
	NOACTION = 0,	// 不動作: 時間到也不換AI
	HATE_IDLE = 6,	// 時間到回歸待命 (EN_ACTION_CMD.e_ResetToIdlePos)
}

/// <summary>
/// Full-ID prefixes (table ID * 100000) of the AI tables.
/// </summary>
public enum AI_PREFIX
{
	ATK_ = (int)ConstDataTables.AI_COMBAT * 100000,
	CHANGE_ = (int)ConstDataTables.AICHANGE * 100000,
}

/// <summary>
/// Skill table levels (the table ID part of a full skill ID).
/// </summary>
public enum ACT_LEVEL
{
	LVL10 = 10,
}

/// <summary>
/// StateID values of the states; the same numbers as DnmAISTATE.
/// </summary>
public enum EAI_STATE
{
	e_Fight = 4,
	e_Dead = 8,
}

/// <summary>
/// AI_COMBAT.n_ACTION: what AIStateFindTarget does with the row (n_X is a skill slot or skill ID,
/// n_Y a parameter). 5 and 6 are the escape and idle commands.
/// </summary>
public enum EN_ACTION_CMD
{
	e_End = 0,				// 結束: 走 n_LINK_FINISH
	e_FindNear = 1,			// 找附近的敵人
	e_FindHighHate = 2,		// 找仇恨最高的敵人
	e_FindHate = 3,			// 隨機找仇恨列表的敵人, 用 n_X 技能
	e_FromFindHate = 4,		// 從仇恨列表找敵人
	e_ResetToEscPos = 5,	// 亂走 n_X/10 秒 (逃跑)
	e_ResetToIdlePos = 6,	// 待機 n_X/10 秒
	e_FromFindLowHate_1 = 7,	// 仇恨列表中HP比例最低者
	e_FromFindLowHate_2 = 8,	// 仇恨列表中HP比例最高者
	e_FromFindRand = 9,		// 任意目標
	e_FindLowHp = 10,		// 找HP最低的友方
	e_FindBoss = 11,		// 找Boss
	e_Adjust = 12,			// 重設仇恨, 調整位置
	e_ToSelfTar = 13,		// 對仇恨目標使用 n_X 技能
	e_ToSelfNoMove = 14,	// 對自己使用 n_X 技能
	e_LockTarget = 15,		// 鎖定隨機仇恨目標
	e_LockMaxHate = 16,		// 鎖定仇恨最高目標
	e_ToNullTar = 17,		// 對隨機地點施放
	e_ToRandCreTar = 18,	// 對隨機仇恨目標的位置施放
	e_ToMaxHateTar = 19,	// 對仇恨最高目標的位置施放
	e_ToFindHp = 20,		// 對隨機仇恨目標施放
	e_SetLowHP = 21,		// 找 n_Y 職業最近的目標施放
	e_EnterMelee = 22,		// 近戰普攻
	e_CallMobs = 23,		// 叫小怪 (n_X, n_Y)
	e_ToNormalTar = 24,		// 普通攻擊目標
	e_ThrowWeapon = 25,		// 投擲
}

/// <summary>
/// Fixed values of the AI system.
/// </summary>
public static class AISystem_Fixed
{
	/// <summary>n_ACTION of a row that failed to load; it follows the fail link.</summary>
	public const int AI_ACT_CMD_ERROR = 999;
}

/// <summary>
/// Who an AI search takes: the other side or this unit's side.
/// </summary>
public enum ResFaction
{
	eEnemy = 1,
	eOwn = 2,
}

/// <summary>
/// Role modes of CCreature.RoleType (ROLE_TYPE bits): long-range roles pick the nearest unit.
/// </summary>
public enum eRoleMode
{
	Long = (int)ROLE_TYPE.eMaster,
}

/// <summary>
/// SKILL_DATA.n_VALIDTARGET_FLAG masks (ValidTargetFlag bits).
/// </summary>
public enum EValidTargetTypeFlag
{
	VALIDTARGET_TYPE_ENEMY = (int)ValidTargetFlag.eOtherSide | (int)ValidTargetFlag.eAtkMe,
}

/// <summary>
/// Notify types of the machine itself (the numbers of DnmAIModule.NotifyMachine).
/// </summary>
public enum eNotify
{
	eRenewData = (int)NOTIFY.e_OnLoad,	// 回溯: 各狀態重新載入
}

/// <summary>
/// Effect-attribute codes (BaseAttr keys) the machine reads.
/// </summary>
public enum EffDef
{
	eMoveSpd = (int)EffectKeep.eMoveSpeed,
}

/// <summary>
/// Commands and notifies of the fight state: e_Skill marks a skill ordered directly (its AI link
/// is not followed), e_ThePartyIsWiped is notify 5 (勝利或是失敗).
/// </summary>
public enum ASCommand
{
	e_ThePartyIsWiped = 5,
	e_Skill = 100,
}

/// <summary>
/// ParamX of the party-wiped notify.
/// </summary>
public enum SELECTOR_WIPED
{
	e_TPIW = 1,	// The Party Is Wiped
}

/// <summary>
/// Critical argument of AIStateFight.SendSkillCmd.
/// </summary>
public enum FightResultType
{
	// Actor3DBehaviour applies a hit with nCritical 3 (at once when the attack skips its cast-out
	// animation, else on its hit event) and finishes the command on its last hit.
	DEFAULT_DMG = 3,
}

/// <summary>
/// SKILL_DATA.n_EFFECT_AREA_TYPE of a dash skill.
/// </summary>
public static class SkillRule
{
	public enum SELECT_RANGE
	{
		IS_RANGE = 2,		// 直線範圍: 衝到 n_MODIFY_RANGE 遠
		SINGLE_TARGET = 3,	// 目標一個指定角色: 衝到目標面前
	}
}

/// <summary>
/// SKILL_DATA.n_SKILL_TYPE kinds the buff code keeps or lets always hit.
/// </summary>
public enum EFFECTTYPE
{
	DIRECT = 1,		// 通常攻擊
	ACTIVE = 2,		// 戰技
	PASSIVE = 4,	// 被動技能
}

/// <summary>
/// SKILL_DATA.n_SKILL_TYPE of a state skill, whose buff goes to the buff set's trigger actor.
/// </summary>
public enum SKILL_TYPE
{
	STATE = 5,
}

/// <summary>
/// SKILL_DATA.n_TARGETING (TargetPoint numbering).
/// </summary>
public enum TARGETINGTYPE
{
	MYSELFTARGETTING = 1,	// 自己為中心
	SKILL = 2,				// 技能鎖定對象
	setskill = 3,			// 指定地點
	AIlockskill = 4,		// AI 記下的攻擊位置
}

/// <summary>
/// SKILL_DATA.n_EFFECT_AREA_TYPE shapes (EffArea numbering).
/// </summary>
public enum SkillAreaType
{
	DOT = 1,	// 圓點
	RECT = 2,	// 長方形
}

/// <summary>
/// SKILL_DATA.n_MOVE_TYPE.
/// </summary>
public enum MOVETYPE
{
	NotMove = 0,
	AtkNotmove = 2,	// 攻擊時不被擊退
}

/// <summary>
/// Target bits of a skill's effect.
/// </summary>
public enum EFFECT_TARGETTYPE
{
	ENEMYTEAM = (int)ValidTargetFlag.eOtherSide,
	SELFTEAM = (int)ValidTargetFlag.eSameSide,
	WORLD = 0x10,	// 世界: 沒有目標也算
}

/// <summary>
/// Strike kind, the tens digit of an attack's hit type.
/// </summary>
public enum EFFECT_TRIGGER
{
	AB_SINGLEHIT = 1,
	AB_DOUBLEHIT = 2,	// 雙擊
	AB_TRIPLEHIT = 3,	// 三擊
}

/// <summary>
/// SKILL_DATA.n_EIGEN_BUFF stack kinds (STACK_TYPE numbering).
/// </summary>
public enum EFFECT_EIGEN
{
	STUN = (int)STACK_TYPE.eDizzy,
}

/// <summary>
/// Buff stack kinds removed by the fight code.
/// </summary>
public enum BUF_STACK_TYPE
{
	UNRIVALED_BUF = (int)STACK_TYPE.eMissAtkTimes,	// 無敵: 閃過 n 次攻擊
}

/// <summary>
/// SKILL_EFFECT_DIRECT kinds (n_EFFECT_DIRECT), one-off effects; the Effect numbering.
/// </summary>
public enum EFFECT_CHANGE
{
	NOTHING = 0,
	ATTACK_MCRIT = 1,		// 物魔傷害 (可爆擊)
	ATTACK_MGC = 2,			// 法術: 回復
	PROBABILITY = 3,		// 機率觸發技能
	MOVE_TELEPORT = 4,		// 瞬移
	ATTACK_WSCRIT = 5,		// 武器傷害 (可爆擊)
	MOB_SUMMON = 6,			// 小怪兵補充
	ATTACK_MAXHPATCK = 7,	// 依施法者最大HP攻擊
	ATTACK_WS = 8,			// 武器傷害
	ATTACK_MAXHPCUT = 9,	// 依目標最大HP扣血
	BUFF_MAXHP = 10,		// 依最大HP回復
	ATTACK_HITHP = 12,		// 反射
	BUFF_HITHP = 13,		// 吸收傷害回復
	BUFF_DEL = 18,			// 刪除Buff
	HATE_DOWN = 19,			// 仇恨
	MOVE_CLONE = 27,		// 副本化
}

/// <summary>
/// SKILL_EFFECT_KEEP kinds (n_EFFECT_KEEP) as applied by CBuffModule.KeepEffect; the EffectKeep
/// numbering, clear of the literal kinds 1-3, 7, 9-14, 16, 17 and 26 handled there.
/// </summary>
public enum EFFECT_STATE
{
	ATTACK_VALUE_PER = (int)EffectKeep.ePerMaxHP,		// 最大HP %
	ATTACK_MGCVALUE_PER = (int)EffectKeep.ePerATK,		// 攻擊 %
	CRIT_VALUE_PER = (int)EffectKeep.ePerDEF,			// 防禦 %
	ATK_BOUNS_PER = (int)EffectKeep.ePerCRI,			// 爆擊傷害 %
	ROLETYPE_MOVE = (int)EffectKeep.eMoveSpeed,			// 移動速度
	BUFF_SMALL = (int)EffectKeep.eScaleModel,			// 變身 (體積)
	BUFF_DIZZY = (int)EffectKeep.eDizzy,				// 昏迷
	BUFF_SILENT = (int)EffectKeep.eSilence,				// 沉默
	BUFF_RESIT = (int)EffectKeep.eResist,				// 免疫
	ATTACK_AFSTIFF = (int)EffectKeep.eMissAtkTimes,		// 閃過攻擊次數
	ATTACK_CDOWN = (int)EffectKeep.eHoldHP,				// 保留HP
	BUFF_PPROTECT = (int)EffectKeep.eWEAK,				// 弱點
}

/// <summary>
/// The same keep kinds as they are undone by CBuffEffect.DelEff.
/// </summary>
public enum EFFECT_KEEP
{
	ADD_STR = (int)EffectKeep.eMaxHP,
	ADD_ATK = (int)EffectKeep.eATK,
	ADD_DEF = (int)EffectKeep.eDEF,
	ADD_HP = (int)EffectKeep.ePerMaxHP,
	ADD_MaxMp = (int)EffectKeep.ePerATK,
	ADD_MaxHP = (int)EffectKeep.ePerDEF,
	ADD_CRITICAL = (int)EffectKeep.eCRI,
	ADD_BLOCK = (int)EffectKeep.ePerCRI,
	ADD_PARRY = (int)EffectKeep.eAntiCRI,
	ADD_HIT = (int)EffectKeep.eHitRate,
	ADD_EVADE = (int)EffectKeep.eDodge,
	ADD_ATK_RATE = (int)EffectKeep.ePerHurt,
	ADD_HEAL_RATE = (int)EffectKeep.ePerBeHurt,
	ADD_EXP_RATE = (int)EffectKeep.eDecRoleHurt,
	ADD_DMG_RATE = (int)EffectKeep.eDecCardHurt,
	DEC_DMG_RATE = (int)EffectKeep.eDecSkillHurt,
	ADD_MOVE = (int)EffectKeep.eMoveSpeed,
	ADD_DEF_SIZE = (int)EffectKeep.eScaleModel,
	ADD_TRI_DIZZY = (int)EffectKeep.eDizzy,
	ADD_TRI_SILENCE = (int)EffectKeep.eSilence,
	ADD_RES_RATE = (int)EffectKeep.eResist,
	ADD_MISS_TIMES = (int)EffectKeep.eMissAtkTimes,
	SET_FIXED_FAINLIVING = (int)EffectKeep.eHoldHP,
	ADD_DIE_BROADCAST = (int)EffectKeep.eClone,
	ADD_ACT_SPEED = (int)EffectKeep.eActSpeed,
	ADD_TRI_WEAKNESS = (int)EffectKeep.eWEAK,
}

/// <summary>
/// m_AddData keys the percent keep kinds are undone on (the BaseAttr int keys they were added to).
/// </summary>
public enum ADD_DATA_TYPE
{
	ADD_HP = 1,		// n_MaxHP
	ADD_MAXMP = 2,	// n_ATK
	ADD_MAXHP = 3,	// n_DEF
}

/// <summary>
/// criticalType of ActorBehaviourAdapter.AddHP (CriticalType numbering).
/// </summary>
public enum HPShowType
{
	Normal = 0,
	Critical = 1,
}

/// <summary>
/// Attributes for the counter check of DnmFightModule.CalPowerUpDown (MAGIC_AREA bits):
/// Fire > Ice > Wind > Ice2 > Fire, Holy and Dark against each other.
/// </summary>
public enum MagicAreaType
{
	Fire = 1,
	Ice2 = 2,
	Wind = 4,
	Ice = 8,
	Holy = 16,
	Dark = 32,
}

/// <summary>
/// CBoss.m_nBossType (0 is a scene boss).
/// </summary>
public enum emBossType
{
	eSudden = 1,		// 突發事件
	eEscVariable = 2,	// 救援Boss
}

/// <summary>
/// CBoss.m_nJoinType, the scene's n_BOSS_IN_TYPE (JoinType numbering).
/// </summary>
public enum emJoinType
{
	eMoving = 2,
	eFalling = 3,
}

/// <summary>
/// BossEscData.m_n_RUN_TYPE (EscType numbering).
/// </summary>
public enum emRunType
{
	eEsc = 1,			// 生命+時間就脫跑
	eEscVariable = 2,	// 生命+時間就變身
	eDieEsc = 3,		// 怪少於X隻就脫跑
	eTimeEsc = 4,		// 時間過了就脫跑
}

/// <summary>
/// Battle configuration values.
/// </summary>
public class CConstant
{
	public enum ENUM_CONFIG
	{
		JOINTYPE_JUMP1 = (int)JoinType.Jump,	// 跳入加入
		WEAK_SEC = 5,							// 虛弱秒數
		PRI_TARGET_LOCK_VALUE = 1000000,		// 鎖定目標加的仇恨值
	}

	public enum ENUM_EDITOR
	{
		SUPPORT_WALK = (int)TEAM.eSupport,		// 支援者 (走入) 的位置
	}
}

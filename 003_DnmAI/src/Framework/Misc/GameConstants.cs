/// <summary>
/// Card intensity grades (n_INTENSITY), shown as the letters E to S.
/// </summary>
public static class CardIntensity
{
	public enum KIND
	{
		NONE = 1,		// E
		INC = 2,		// D
		NORMAL = 3,		// C
		HIGH = 4,		// B
		VERY_HIGH = 5,	// A
		EXTRA_HIGH = 6,	// S
	}
}

/// <summary>
/// n_GENDER of card and mob rows: 1 male, 2 female.
/// </summary>
public enum PlayerGender
{
	MALE = 1,
	FEMALE = 2,
}

/// <summary>
/// UI_MESSAGE text ids callers name. CONFIRM and CANCEL are the yes/no button texts callers also
/// write as 522 and 523; the others are this project's own, above the ids of DataTables.UI and
/// TEXT_ID.
/// </summary>
public enum UITextType
{
	CONFIRM = 522,
	CANCEL = 523,
	SETTING_DOWNLOAD = 5201,
	SETTING_DOWNLOAD_RUNABLE = 5202,
	SETTING_DOWNLOAD_RUNNING = 5203,
	SETTING_DOWNLOAD_FINISH = 5204,
	SETTING_DOWNLOAD_ALERT = 5205,
	PAY_STORE_PURCHASE_SUCCESS = 5206,
}

/// <summary>
/// Role masks for DnmAIModule.EnableCollider: 0 or below means the enemies, a positive value the
/// players whose role bits match (15, every role).
/// </summary>
public enum ColliderRole
{
	ENEMY = 0,
	PLAYER = 15,
}

/// <summary>
/// ActorAtkCommand.HitType with no strike: the cast-out animation is skipped.
/// </summary>
public enum NormalAttackHitType
{
	HitType_NONE = 0,
}

/// <summary>
/// SCENE.n_RUN1_TYPE kinds: 4 is the time-limited battle (limit in n_RUN1_VALUE3).
/// </summary>
public enum SceneRun1Type
{
	Timeout_Success = 4,
}

/// <summary>
/// VARIABLE_INTEGER row ids callers name; this project's own, above the ids callers write as
/// numbers and those of ConstDataUtil.ConstDataType.
/// </summary>
public enum IVariableType
{
	ITEM_MAX = 9101,
}

/// <summary>
/// Starting values of a player: the VIP level whose privileges are the plain ones.
/// </summary>
public enum PlayerBeginValue
{
	VIP_FUNCTION_BLANDNESS = 2,
}

/// <summary>
/// The tag value a UI-only 3D model passes where a card passes its gender.
/// </summary>
public enum UIModelTag
{
	UMT_ID = 0,
}

/// <summary>
/// The TREASURE row group whose bands and rewards the treasure hunt tip lists.
/// </summary>
public static class TreasureItemView
{
	public const int ItemGroup = 1;
}

/// <summary>
/// Item slots of a drop table row (n_ITEM_1 to n_ITEM_100, see DropItemTable).
/// </summary>
public static class DropPanelView
{
	public const int DropItemNum = 100;
}

/// <summary>
/// Ids of the UI_MESSAGE texts that callers name (ConstDataUtil.GetUIText). The numbers are
/// this project's own, above the ids callers write as numbers.
/// </summary>
public static class DataTables
{
	public enum UI
	{
		TREASURE_HUNT_TIP_TITLE = 5001,
		CASSINITERM_DIG_82 = 5002,
		VIP_LEVEL_MAX = 5003,
		VIP_FUNCTION_BLANDNESS = 5004,
		VIP_FUNCTION = 5005,
		EXCHANGE_DIAMOND_NAME = 5006,
		EXCHANGE_GOLD_NAME = 5007,
		VIP_GRADEGIFT_TIP = 5008,
		VIP_ECO_ACHIEVE_GIFT = 5009,
	}
}

/// <summary>
/// More UI_MESSAGE text ids, used as plain ints.
/// </summary>
public static class TEXT_ID
{
	public const int ACHIEVEMENT_REWARD_STRING = 5101;
	public const int ACTIVITY_TIME_TEXT = 5102;
}

/// <summary>
/// Names of VARIABLE_INTEGER rows (s_NAME_VARIABLE) read through ConstDataUtil.GetIVariable.
/// </summary>
public static class ConstData
{
	public const string TUTORIAL_GACHA_ACTIVITY_ID = "TUTORIAL_GACHA_ACTIVITY_ID";
}

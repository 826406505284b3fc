/*
 * Play directions coded by sign (Reverse -1, Toggle 0, Forward 1), with matching disable and
 * enable conditions.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward
	}
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward
	}
	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay
	}
}

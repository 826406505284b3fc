/// <summary>
/// Holds the switches and values that CardSelector reads: Exclude flags drop cards from the list,
/// Check flags disable cards with a reason, and positive Show values limit the list to matching
/// cards.
/// </summary>
public class CardSelectorOption : SelectorOption
{
	public bool IsExcludeParty;
	public bool IsExcludeLock;
	public bool isShowAgent;
	public bool isExcludeMaxLevel;
	public bool isExcludeMaxRare;
	public bool IsHidePartyMark;
    public bool IsHideEquipMark;
    public bool IsHideLockMark;
	public bool IsExcludeMainParty;
	public bool IsExcludeAgent;

	public bool CheckEvolution;
	public bool CheckCost;
	public bool CheckAgent { get; set; }
	public bool CheckParty { get; set; }
	public bool CheckLock { get; set; }

	public int ShowID;
	public int ShowRole;
	public int ShowIntensity;
	public int ShowMagicArea;

	public bool ShowLockIcon;
	public bool ShowCheerIcon;

	public bool AllowMultiPurpose;
}

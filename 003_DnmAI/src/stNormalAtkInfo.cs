/// <summary>
/// A value type pairing a target ID as a long with nAllHp and nCritical.
/// </summary>
public struct stNormalAtkInfo
{
	public long TargetID;
	public int nAllHp;
	public int nCritical;
}

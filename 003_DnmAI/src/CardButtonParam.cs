using UnityEngine;

/// <summary>
/// UI卡片的参数
/// </summary>
public class CardButtonParam : MonoBehaviour
{
	/// <summary>
	/// 武将的序列ID
	/// </summary>
	public long SequenceID;

	/// <summary>
	/// 武将ID
	/// </summary>
	public int CardID;
}

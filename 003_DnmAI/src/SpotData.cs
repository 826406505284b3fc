using UnityEngine;

/// <summary>
/// Path and payload for one SpotIcon flight; controlPos bends the Bezier curve.
/// </summary>
public class SpotData {
    /// <summary>
    /// 開始位置
    /// </summary>
    public Vector3 fromPos;

    /// <summary>
    /// 結束位置
    /// </summary>
    public Vector3 toPos;

    /// <summary>
    /// 控制位置
    /// </summary>
    public Vector3 controlPos;

    /// <summary>
    /// 值
    /// </summary>
	public float val;
}

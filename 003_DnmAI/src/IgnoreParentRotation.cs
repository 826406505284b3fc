using UnityEngine;

/// <summary>
/// 无视父节点的旋转
/// </summary>
public class IgnoreParentRotation : MonoBehaviour
{
    /// <summary>
    /// 缓存的Transform
    /// </summary>
    private Transform cachedTransform;

    /// <summary>
    /// 开始
    /// </summary>
    private void Start()
    {

        cachedTransform = transform;
    }

    /// <summary>
    /// 在Update之后调用
    /// </summary>
    private void LateUpdate()
	{
        // Runs in LateUpdate, after the parent has moved, so the world rotation stays identity
        // each frame.
        cachedTransform.rotation = Quaternion.identity;
    }
}

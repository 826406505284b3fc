using UnityEngine;

/// <summary>
/// Set on an effect prefab: the child node of the target the effect attaches to (nodeName), the
/// world offset from it, and whether the effect takes the node's rotation (Direction).
/// </summary>
public class FxFollowNode : MonoBehaviour
{
	public string nodeName;
	public Vector3 offsetPosition;
	public bool Direction;
}

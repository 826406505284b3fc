/*
 * Spawns effect prefabs under the shared effect root, either following a named child of a target
 * object or at a fixed world position. Both methods read the optional FxFollowNode on the prefab
 * for a node name and offset, and multiply the instance's existing scale by fxScale.
 */
using UnityEngine;

public class FxPlayer
{
    /// <summary>
    /// 显示特效
    /// </summary>
    /// <param name="fxPrefab">特效</param>
    /// <param name="BindNode">绑定对象</param>
    public static void ShowFX(GameObject fxPrefab, GameObject BindNode, float fxScale = 1, bool isProjectile = false)
    {
        if (fxPrefab == null)
        {
            return;
        }

        if (BindNode == null)
        {
            return;
        }

        GameObject NodeObj = null;
        GameObject FXObj = NGUITools.AddChild(NcEffectBehaviour.GetRootInstanceEffect(), fxPrefab);

        FxFollowNode fxNode = fxPrefab.GetComponent<FxFollowNode>();
        Vector3 vOffsetPos = Vector3.zero;
        // Without a FxFollowNode or node name, the effect stays under the root and is placed at
        // the bind object's position with no offset.
        if (fxNode == null || string.IsNullOrEmpty(fxNode.nodeName))
        {
            NodeObj = null;
        }
        else
        {
            if (NodeObj == null || NodeObj.name != fxNode.nodeName)
            {
                NodeObj = BindNode.FindInChild(fxNode.nodeName);
            }
            vOffsetPos = fxNode.offsetPosition;
        }

        // fxScale multiplies the scale the instance already has: a prefab at 2 with fxScale 0.5
        // ends at 1.
        Vector3 localScale = FXObj.transform.localScale;
        localScale *= fxScale;
        FXObj.transform.localScale = localScale;

        if (NodeObj == null)
        {
            // This position is also used when the named child is not found under BindNode.
            FXObj.transform.position = BindNode.transform.position + vOffsetPos;
            return;
        }

        // When the named child is found, the effect is parented to it, snapped to its origin, then
        // shifted by the offset in world space.
        FXObj.transform.parent = NodeObj.transform;
        FXObj.transform.localPosition = Vector3.zero;
        FXObj.transform.position += vOffsetPos;
    }

    public static void ShowFxAtPos(GameObject fxPrefab, Vector3 vPos, float fxScale = 1f, bool isProjectile = false)
    {
        if (fxPrefab == null)
        {
            return;
        }

        GameObject NodeObj = null;
        GameObject FXObj = NGUITools.AddChild(NcEffectBehaviour.GetRootInstanceEffect(), fxPrefab);

        FxFollowNode fxNode = fxPrefab.GetComponent<FxFollowNode>();
        Vector3 vOffsetPos = Vector3.zero;
        if (fxNode == null || string.IsNullOrEmpty(fxNode.nodeName))
        {
            NodeObj = null;
        }
        else
        {
            // The offset applies only when the prefab names a follow node, even though no node is
            // looked up here; with vPos (1,0,0) and offset (0,2,0) the effect sits at (1,2,0).
            vOffsetPos = fxNode.offsetPosition;
        }

        Vector3 localScale = FXObj.transform.localScale;
        localScale *= fxScale;
        FXObj.transform.localScale = localScale;

        FXObj.transform.position = vPos + vOffsetPos;
    }
}

/*
 * Extension helpers for searching and relabelling GameObject hierarchies and for turning a
 * transform to face a point horizontally.
 */
using UnityEngine;

public static class Extension
{
    public static GameObject FindInChild(this GameObject parentObject, string gameObjectName)
    {
        Transform parentTransform = parentObject.transform;
        // Direct children are checked first, so a direct match wins over a deeper one even when
        // the deeper one comes earlier in child order.
        Transform child = parentTransform.FindChild(gameObjectName);
        if (child != null)
        {
            return child.gameObject;
        }
        // Falls back to a depth-first search, descending only into children that have children of
        // their own.
        for (int i = 0, count = parentTransform.childCount; i < count; i++)
        {
            Transform t = parentTransform.GetChild(i);
            if (t.childCount > 0)
            {
                GameObject obj = FindInChild(t.gameObject, gameObjectName);
                if (obj != null)
                {
                    return obj;
                }
            }
        }
        return null;
    }

    public static void SetLayer(this GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0, count = t.childCount; i < count; i++)
        {
            Transform child = t.GetChild(i);
            // Recursion gives every descendant the same layer as the root.
            SetLayer(child.gameObject, layer);
        }
    }

    public static void LookAtTargetYOnly(this Transform trans, Vector3 target)
    {
        Vector3 eulerAngles = Quaternion.LookRotation(target - trans.position).eulerAngles;
        // Zeroing pitch and roll keeps only the yaw, so the object turns about the Y axis toward
        // the target and never tilts.
        eulerAngles.x = 0;
        eulerAngles.z = 0;
        trans.rotation = Quaternion.Euler(eulerAngles);
    }
}

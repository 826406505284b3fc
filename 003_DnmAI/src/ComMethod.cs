/*
 * Small static helpers for rotating a point on the XZ plane, measuring a 2D angle, destroying
 * Unity objects and checking for null-like strings.
 */
using System;
using UnityEngine;

// 通常方法2008/09/04
public class ComMethod
{
    // rotate point at vO with angle
    public static Vector3 RotatePoint(Vector3 vO, float angle, Vector3 point)
    {
        // The point is a struct copy, so the subtractions move it relative to vO without changing
        // the caller's value; y is dropped to 0.
        Vector3 newPoint = new Vector3(point.x -= vO.x, 0, point.z -= vO.z);
        // Standard rotation about the Y axis: vO at origin, 90 degrees and point (1,0,0) gives
        // (0,0,1).
        float xNew = (Mathf.Cos(angle * Mathf.Deg2Rad) * point.x) - (Mathf.Sin(angle * Mathf.Deg2Rad) * point.z);
        float zNew = (Mathf.Sin(angle * Mathf.Deg2Rad) * point.x) + (Mathf.Cos(angle * Mathf.Deg2Rad) * point.z);
        newPoint.x = xNew + vO.x;
        newPoint.y = 0;
        newPoint.z = zNew + vO.z;
        return newPoint;
    }

    // cal angle for point O to A
    public static float CalAngle(Vector2 vPointO, Vector2 vPointA)
    {
        // Atan2 gives radians in -180 to 180 degrees; negatives wrap up, so O (0,0) and A (0,-1)
        // give -90, returned as 270.
        float angle = (float)Math.Atan2(vPointA.y - vPointO.y, vPointA.x - vPointO.x);
        float nAngle = angle * 180 / Mathf.PI;  // 角度
        if (nAngle < 0)
        {
            nAngle = 360 + nAngle;
        }
        // 角度值(0.0 ~ 359.9)
        return nAngle;
    }

    //安全Destroy
    public static void SafeDestory(UnityEngine.Object Obj)
    {
        if (null != Obj)
        {
            NGUITools.Destroy(Obj);
        }

        Obj = null;
    }

    public static bool StrIsNullCheck(string sStr)
    {
        // Null, empty and "null" in any letter case all count as null.
        if (string.IsNullOrEmpty(sStr))
            return true;

        string sUpper = sStr.ToUpper();
        if (sUpper == "NULL")
            return true;

        return false;
    }
}

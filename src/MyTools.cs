/*
 * GetAbs returns Mathf.Abs of its argument; CreateOffsetRaycast3D returns Physics.Raycast's hit
 * unchanged and, with debug set, draws a ray whose length is direction's magnitude times distance.
 */
using UnityEngine;

public class MyTools
{
    public static float GetAbs(float value)
    {
        return Mathf.Abs(value);
    }
    /// <summary>
    /// 射线检测:从origin沿direction在distance内检测layerMask层,没有碰到时collider为空
    /// </summary>
    public static RaycastHit CreateOffsetRaycast3D(Vector3 origin, Vector3 direction, float distance, int layerMask, bool debug = false)
    {
        RaycastHit hit;
        Physics.Raycast(origin, direction, out hit, distance, layerMask);
        if (debug)
        {
            Debug.DrawRay(origin, direction * distance);
        }
        return hit;
    }
}

using UnityEngine;

public static class MathUtil
{
    /// <summary>
    /// Counter-clockwise angle in degrees, 0 to 360, from "to" round to "from" in the xy plane;
    /// for example up against Vector2.right gives 90 and down gives 270.
    /// </summary>
    public static float Angle_360(Vector3 from, Vector3 to)
    {
        float angle = (Mathf.Atan2(from.y, from.x) - Mathf.Atan2(to.y, to.x)) * Mathf.Rad2Deg;
        return angle < 0 ? angle + 360 : angle;
    }
}

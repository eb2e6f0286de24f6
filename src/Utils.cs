/*
 * Extension that returns the Vector2 with only y replaced; the caller's own vector is left
 * unchanged.
 */
using UnityEngine;

public static class Utils
{
    public static Vector2 WithY(this Vector2 _vector, float _y)
    {
        _vector.y = _y;
        return _vector;
    }
}

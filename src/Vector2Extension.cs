/// <summary>
/// Rotates a vector counter-clockwise by the given degrees using the 2D rotation matrix; for
/// example, (1,0) by 90 gives about (0,1).
/// </summary>
public static class Vector2Extension
{
    public static UnityEngine.Vector2 Rotate(this UnityEngine.Vector2 v, float degrees)
    {
        float radians = degrees * UnityEngine.Mathf.Deg2Rad;
        float sin = UnityEngine.Mathf.Sin(radians);
        float cos = UnityEngine.Mathf.Cos(radians);

        float tx = v.x;
        float ty = v.y;

        return new UnityEngine.Vector2(cos * tx - sin * ty, sin * tx + cos * ty);
    }
}

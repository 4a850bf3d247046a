namespace AlleNex.Path
{
    using UnityEngine;

    public static class BezierCurve
    {
        /// <summary>
        /// The point at t (0 to 1) of the cubic Bézier through p0 and p3 with controls p1 and p2.
        /// </summary>
        public static Vector3 EvaluateCubic(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float u = 1 - t;
            return p0 * (u * u * u) + p1 * (3 * u * u * t) + p2 * (3 * u * t * t) + p3 * (t * t * t);
        }
    }
}

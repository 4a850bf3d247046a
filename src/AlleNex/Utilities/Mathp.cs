using System;
using UnityEngine;
using BitOperations = System.Numerics.BitOperations;

namespace AlleNex.Utilities
{
    public static class Mathp
    {
        /// <summary>
        /// Where value lies between min and max, clamped to [0,1]: 2.5f.Remap(0, 10) is 0.25, and
        /// 12 gives 1. Callers index lists and lerp with it, so it never leaves [0,1].
        /// </summary>
        public static float Remap(this float value, float min, float max)
        {
            return Mathf.Clamp01((value - min) / (max - min));
        }

        /// <summary>
        /// Bit index of a single-bit flag: 1 gives 0 and 8 gives 3. No bit gives -1.
        /// </summary>
        public static int FlagToInt(int flag)
        {
            return flag == 0 ? -1 : BitOperations.TrailingZeroCount(flag);
        }

        public static int CountOnBits(int value)
        {
            return BitOperations.PopCount((uint)value);
        }

        /// <summary>
        /// Number of flags set in a flag enum value.
        /// </summary>
        public static int FlagsInEnum(Enum value)
        {
            return BitOperations.PopCount(Convert.ToUInt64(value));
        }

        /// <summary>
        /// Angle of the direction from b to a, in degrees in [0,360): a right of b is 0, above it 90.
        /// </summary>
        public static float Angle360Between2Points(Vector2 a, Vector2 b)
        {
            float angle = Mathf.Atan2(a.y - b.y, a.x - b.x) * Mathf.Rad2Deg;
            return angle < 0 ? angle + 360 : angle;
        }
    }
}

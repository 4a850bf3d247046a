using System;

namespace AlleNex.Utilities
{
    public static class EnumFlagExtensions
    {
        /// <summary>
        /// True when every flag the enum defines is set.
        /// </summary>
        public static bool HasAllFlags<T>(this T value) where T : Enum
        {
            return value.HasAllFlagsExcept();
        }

        /// <summary>
        /// True when every flag the enum defines is set, leaving out those in the given masks.
        /// </summary>
        public static bool HasAllFlagsExcept<T>(this T value, params T[] except) where T : Enum
        {
            ulong required = 0;
            foreach (T flag in Enum.GetValues(typeof(T)))
            {
                required |= Convert.ToUInt64(flag);
            }
            foreach (T mask in except)
            {
                required &= ~Convert.ToUInt64(mask);
            }
            return (Convert.ToUInt64(value) & required) == required;
        }
    }
}

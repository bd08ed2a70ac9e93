/*
 * Typed wrappers over System.Enum queries, so callers get a T[] and names without passing typeof,
 * plus the platform line end.
 */
using System;

namespace FlexCel.Core
{
    internal static partial class BaseType
    {
        #region Framework tags
        [Keep]
        public static T[] EnumGetValues<T>() where T : struct, Enum
        {
            return (T[])Enum.GetValues(typeof(T));
        }

        [Keep]
        public static bool EnumIsDefined<T>(T value) where T : struct, Enum
        {
            return Enum.IsDefined(typeof(T), value);
        }

        [Keep]
        public static string EnumGetName<T>(T value) where T : struct, Enum
        {
            string res = Enum.GetName(typeof(T), value);
            // Enum.GetName gives null for a value that no member is declared with; it comes back
            // here as an empty string.
            if (res == null) return "";
            return res;
        }

        public static string NewLine
        {
            get { return System.Environment.NewLine; }
        }
        #endregion
    }
}

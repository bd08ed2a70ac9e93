/*
 * Returns the assembly that holds this code, or, as an extension method, the assembly that
 * declares a given type.
 */
using System.Reflection;

namespace FlexCel.Core {
    internal    static class Location
    {
        public static Assembly SetContext()
        {
            return Assembly.GetExecutingAssembly();
        }

        public static Assembly GetHitPoint(this System.Type SourceType)
        {
            return SourceType.Assembly;
        }
    }
}

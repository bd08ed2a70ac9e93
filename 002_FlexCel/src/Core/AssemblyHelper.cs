using System.Reflection;

namespace FlexCel.Core
{
    /// <summary>
    /// Finds the assembly that holds the FlexCel engine, for reading its resources, its version and its location.
    /// </summary>
    internal static class AssemblyHelper
    {
        /// <summary>
        /// The assembly this class is compiled into.
        /// </summary>
        internal static Assembly GetFlexCelAssembly()
        {
            return typeof(AssemblyHelper).Assembly;
        }
    }
}

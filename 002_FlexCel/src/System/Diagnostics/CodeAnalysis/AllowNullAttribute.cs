using System;

namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Marks a field, parameter or property as accepting null even where its type says it does not.
    /// Newer frameworks have it; net48 lacks it. It only informs the compiler's nullable analysis.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, Inherited = false)]
    public sealed class AllowNullAttribute : Attribute
    {
    }
}

using System;

namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Marks a field, parameter or property as rejecting null even where its type allows it.
    /// Newer frameworks have it; net48 lacks it. It only informs the compiler's nullable analysis.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, Inherited = false)]
    public sealed class DisallowNullAttribute : Attribute
    {
    }
}

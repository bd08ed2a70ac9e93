using System;
using System.Diagnostics;

namespace FlexCel.Core
{
    /// <summary>
    /// Used to tag a method that should only be used on Diagnostic versions of FlexCel, and should not be used in
    /// release versions. Used mainly to assert some complex conditions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct)]
    [Conditional("DEBUG")]
    internal sealed class PathIsAbsolute : Attribute
    {
    }
}

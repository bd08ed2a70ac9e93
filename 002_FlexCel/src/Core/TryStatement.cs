using System;
using System.Diagnostics;

namespace FlexCel.Core
{
    /// <summary>
    /// Used to tag methods that should only be used on debug versions of FlexCel.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    [Conditional("DEBUG")]
    internal sealed class TryStatement : Attribute
    {
    }
}

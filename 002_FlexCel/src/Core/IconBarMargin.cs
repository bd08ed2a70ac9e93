using System;
using System.Diagnostics;

namespace FlexCel.Core
{
    /// <summary>
    /// Used to mark an element which is only used when compiling or debugging a DLL, but can be safely ignored
    /// when using the release version of the DLL.
    /// </summary>
    /// <remarks>
    /// <seealso cref="LogManager"/>.
    /// <seealso cref="PathIsAbsolute"/>.
    /// <seealso cref="TryStatement"/>.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct)]
    [Conditional("DEBUG")]
    internal sealed class IconBarMargin : Attribute
    {
    }
}

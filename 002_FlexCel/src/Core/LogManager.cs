using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Used to tag methods that should only be used when checking parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class LogManager : Attribute
    {
    }
}

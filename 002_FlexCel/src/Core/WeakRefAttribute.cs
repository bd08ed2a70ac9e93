using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Marker attribute that can be applied to fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class WeakRefAttribute : Attribute
    {
    }
}

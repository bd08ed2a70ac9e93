using System.Security;

namespace FlexCel.Render
{
    /// <summary>
    /// Declares a three-value enumeration numbered 0 to 2, RemoveAccessor first.
    /// </summary>
    internal enum DynamicSchema
    {
        RemoveAccessor = 0,
        PercentSign = 1,
        TableTriggers = 2,
    }
}

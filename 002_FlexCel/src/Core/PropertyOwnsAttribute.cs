using System;

namespace FlexCel.Core
{
    /// <summary>
    ///  Marker attribute for members that take ownership of a disposable object.
    /// </summary>
    internal sealed class PropertyOwnsAttribute : Attribute
    {
        /// <summary>
        /// No arguments; it only marks that the member owns the disposable object.
        /// </summary>
        public PropertyOwnsAttribute()
        { }
    }
}

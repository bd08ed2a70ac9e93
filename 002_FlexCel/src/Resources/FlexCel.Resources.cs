using System.Resources;

namespace FlexCel.Resources
{
    partial class InheritedType
    {
        /// <summary>
        /// Explicit public parameterless constructor stays available even if other partial parts
        /// declare constructors.
        /// </summary>
        public InheritedType()
        {

        }
    }
}

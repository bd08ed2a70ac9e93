using System.Collections.Generic;

namespace FlexCel.Pdf
{
    /// <summary>
    /// List type of AllLeaves. - Use this to avoid having to specify the generic type in .Net 2.0.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "It does implement IList<> indirectly.")]
    internal sealed class EnumHelper : List<OrderDtoString>
    {
        /// <summary>
        /// An empty list, built with the default capacity.
        /// </summary>
        public EnumHelper() : base()
        {
        }
    }
}

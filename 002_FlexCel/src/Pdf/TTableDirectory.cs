using System.Collections.Generic;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Dictionary type of AllLeaves. - Use this to avoid having to specify the generic type in .Net 2.0.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "It does implement IList<> indirectly.")]
    internal sealed class TTableDirectory : Dictionary<string, TTableEntry>
    {
        /// <summary>
        /// Maps names to font object entries, with keys compared by the default string comparer.
        /// </summary>
        public TTableDirectory()
        {
        }
    }
}

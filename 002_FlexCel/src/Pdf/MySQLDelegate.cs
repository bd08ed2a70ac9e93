using System.Collections.Generic;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Dictionary type of AllLeaves. - Use this to avoid having to specify the generic type in .Net 2.0.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "It does implement IList<> indirectly.")]
    internal sealed class MySQLDelegate : Dictionary<uint, int>
    {
        /// <summary>
        /// Maps unsigned keys to ints, with default capacity and equality.
        /// </summary>
        public MySQLDelegate() : base()
        {
        }
    }
}

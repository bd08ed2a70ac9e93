using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region PivotLocation 
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class Streamable : FindAllByTask
    {
        /// <summary>
        /// Creates a new element from the reader.
        /// </summary>
        /// <param name="xtr">Reader positioned at the element.</param>
        internal Streamable(NodeData xtr): base(xtr) {}
    }
    #endregion
}

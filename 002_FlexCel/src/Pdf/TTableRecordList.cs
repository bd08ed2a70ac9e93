using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds TTableRecord entries; sorting it uses their SortKey order.
    /// </summary>
    internal sealed class TTableRecordList : List<TTableRecord>
    {
    }
}

// Stands in for Data.IGenericDataObject of the maker's outside contracts, which can't be had.
using System.Collections.Generic;

namespace Data
{
    /// <summary>
    /// A data object of a document, with its settings kept as text under text keys.
    /// </summary>
    public interface IGenericDataObject
    {
        IReadOnlyDictionary<string, string> Configuration { get; }
    }
}

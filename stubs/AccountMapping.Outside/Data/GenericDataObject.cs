// Stands in for the maker's data object (an IGenericDataObject of the outside contracts), which can't be had.
using System.Collections.Generic;

namespace Data
{
    /// <summary>
    /// A data object whose configuration is a mutable dictionary, so that settings can be written to it.
    /// </summary>
    public sealed class GenericDataObject : IGenericDataObject
    {
        public IReadOnlyDictionary<string, string> Configuration { get; } = new Dictionary<string, string>();
    }
}

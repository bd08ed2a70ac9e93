using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

#nullable disable
namespace FlexCel.Core
{
    ///<summary>
    /// A string dictionary with ordinal key comparison.
    ///</summary>
    internal sealed class PdbLine: Dictionary<string, string>
    {
        public PdbLine()
            : base(StringComparer.Ordinal)
        {
        }

    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    /// <summary>
    /// Dictionary keyed by name strings.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    [Serializable]
    /// <summary>
    /// Represents a dictionary object. 
    /// </summary>
    internal sealed class ValueResolver : Dictionary<string, MyBitVector>
    {
        /// <summary>
        /// Creates a new instance of the ValueResolver class. 
        /// </summary>
        public ValueResolver()
        {
        }
    }
}

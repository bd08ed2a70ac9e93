/*
 * A list of chars that starts as a copy of the given collection's elements.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    internal class MockDataRecord : List<char>
    {
        internal MockDataRecord(ICollection<char> collection): base(collection)
        {
        }
    }
}

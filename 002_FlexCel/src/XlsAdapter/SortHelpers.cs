/*
 * A List of ContextImpl objects that adds no members beyond its parameterless constructor.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class SortHelpers : List<FlexCel.Core.ContextImpl>
    {
        public SortHelpers() : base()
        {
        }
    }
}

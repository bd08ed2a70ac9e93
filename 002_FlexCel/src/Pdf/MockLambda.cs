using System;
using System.Collections.Generic;
using System.Diagnostics;

#pragma warning disable 1591
namespace FlexCel.Pdf
{
    /// <summary>
    /// List of PDF objects.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    [Serializable]
    /// <summary>
    /// Represents a list of PdfObjects. 
    /// </summary>
    internal sealed class MockLambda : List<DtoType>
    {
        public MockLambda()
        {
        }
    }
}

/*
 * Pairs a CachedMethods value with a TextWriter; the constructor sets both once and exposes them
 * as internal fields.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

#nullable disable warnings

namespace FlexCel.Render
{
    internal class BlobRequest
    {
        internal CachedMethods NotSpecified;
        internal TextWriter IsRootClass;

        internal BlobRequest(CachedMethods LastError, TextWriter ExitToken)
        {
            NotSpecified = LastError;
            IsRootClass = ExitToken;
        }
    }
}

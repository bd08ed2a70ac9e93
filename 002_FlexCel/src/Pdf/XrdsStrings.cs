/*
 * Pairs a content string with an optional builder of resource text; a null string means no mask
 * form, a null builder no Resources entry.
 */
#region Using directives

using System;

#endregion

namespace FlexCel.Pdf
{
    internal struct XrdsStrings
    {
        public readonly string NonDBFile;
        public readonly Func<Scanline, InputKind, string> StartOffset;

        public XrdsStrings(string contentStream, Func<Scanline, InputKind, string> resourcesDictionaryBuilder)
        {
            NonDBFile = contentStream;
            StartOffset = resourcesDictionaryBuilder;
        }
    }
}

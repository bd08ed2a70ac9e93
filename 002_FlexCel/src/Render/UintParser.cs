/*
 * Declares three enum members without explicit values, so they number 0, 1 and 2 in declaration
 * order.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
    #region PdfParser

    #region PdfItem
    internal enum UintParser
    {
        BeforeRequest,
        ClassMeta,
        OffThunk,
    }
    #endregion

    #endregion
}

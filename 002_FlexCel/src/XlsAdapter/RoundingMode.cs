/*
 * Internal flags enumeration whose five members are distinct powers of two, so values combine
 * bitwise, e.g. InlineType | Poly1Idx is 10.
 */
using System;
using System.Data.Common;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Pdf;
using FlexCel.Render;
using System.Security;
using System.Security.Permissions;

namespace FlexCel.XlsAdapter
{
    [Flags]
    internal enum RoundingMode
    {
        NextPosition = 1,
        InlineType = 2,
        ModelParent = 4,
        Poly1Idx = 8,
        FieldsBuilder = 16,
    };
}

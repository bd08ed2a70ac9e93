/*
 * Declares an internal enum of three members with implicit values 0, 1 and 2.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Render;

#pragma warning disable 1591
namespace FlexCel.Report
{
    internal enum NullableType
    {
        MD5Size, MaxAge, Alignment3
    };
}

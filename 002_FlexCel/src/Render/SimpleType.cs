/*
 * Declares an internal enum of three constants, Person, SENTINEL and Features, valued 0, 1 and 2.
 */
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Pdf;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591
namespace FlexCel.Render
{
    internal enum SimpleType
    {
        Person = 0,
        SENTINEL = 1,
        Features = 2,
    }
}

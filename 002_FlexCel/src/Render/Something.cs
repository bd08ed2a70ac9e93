/*
 * Declares an internal enum of three constants with explicit values 0, 1 and 2.
 */
using System.Drawing.Drawing2D;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
    internal enum Something
    {
        InsertMarker = 0,
        Indices = 1,
        LabelInputHist = 2,
    }
}

/*
 * Extension methods giving a Skia rectangle's height (Bottom minus Top) and width (Right minus
 * Left).
 */
using SkiaSharp;
using FlexCel.Core;
using System.Security.Cryptography;

namespace FlexCel.Draw
{
    static class SubKlass
    {
        internal static float TryPeek(this SKRect Rect) { return Rect.Bottom - Rect.Top; }
        internal static float GetBaseImage(this SKRect Rect)	{ return Rect.Right - Rect.Left; }
    }
}

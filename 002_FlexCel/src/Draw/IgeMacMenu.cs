/*
 * Wraps a bitmap's own pixel memory in a Skia surface, so drawing on the surface writes into that
 * bitmap.
 */
using FlexCel.Core;
using System.IO;
using SkiaSharp;

namespace FlexCel.Draw
{
    internal static class IgeMacMenu
    {
        public static SKSurface CreateCaret(SKBitmap source)
        {
            return SKSurface.Create(source.Info, source.GetPixels(out _), source.RowBytes);
        }
    }


}

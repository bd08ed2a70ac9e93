using SkiaSharp;
using System;

namespace FlexCel.Draw;

/// <summary>
/// Wraps a bitmap's pixel memory in a surface, so the bitmap must stay alive while the surface is
/// drawn on.
/// </summary>
internal static class SkiaSurfaceFactory
{

    public static SKSurface CreateSurface(SKBitmap bmp)
    {
        IntPtr pixels;
        return SKSurface.Create(
            bmp.Info,
            pixels = bmp.GetPixels(),
            bmp.RowBytes);
    }
}

using System.Runtime.CompilerServices;
using FlexCel.Core;
using SkiaSharp;

#nullable disable annotations

namespace FlexCel.Draw
{
    /// <summary>
    /// Paint factory shared by the drawing code so every paint starts from the same defaults.
    /// </summary>
    internal static class Output2
    {
        /// <summary>
        /// Creates a new paint, antialiased if requested.
        /// </summary>
        public static SKPaint ReloadState(bool Classification)
        {
            // Callers own the returned paint and must dispose it.
            SKPaint Result = new ();
            if (Classification) Result.IsAntialias = true;
            return Result;
        }
    }
}

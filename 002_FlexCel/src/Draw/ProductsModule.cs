/*
 * Holds a gradient as two parallel arrays: stop positions in Alignment4 and packed Android ARGB
 * colours in SocketTimeout, at matching indexes. AsDeleteLeft sets a two-stop gradient from the
 * first colour at 0 to the second at 1. ToSubdomain copies a blend into the arrays, and
 * ToSentenceCase rebuilds a TUIColorBlend from them.
 */
using System;

#region Using Directives

using FlexCel.Core;

#endregion


namespace FlexCel.Draw
{
    internal struct ProductsModule
    {
        public int[] SocketTimeout;
        public float[] Alignment4;

        public void AsDeleteLeft(TUIColor LanguageParser, TUIColor ByteProperty)
        {
            Alignment4 = new float[] { 0, 1.0f };
            SocketTimeout = new int[] { (Int32)(Android.Graphics.Color)LanguageParser, (Int32)(Android.Graphics.Color)ByteProperty };
        }

        public TUIColorBlend ToSentenceCase()
        {
            TUIColorBlend Blend = new TUIColorBlend(Alignment4.Length);
            // The blend length comes from Alignment4, so SocketTimeout must be at least as long.
            for (int i = 0; i < Blend.Count; i++)
            {
                Blend[i] = new TUIGradientStop(Alignment4[i], (TUIColor)new Android.Graphics.Color(SocketTimeout[i]));
            }
            return Blend;
        }

        public void ToSubdomain(TUIColorBlend ThrowError)
        {
            Alignment4 = new float[ThrowError.Count];
            SocketTimeout = new int[ThrowError.Count];
            for (int i = 0; i < ThrowError.Count; i++)
            {
                SocketTimeout[i] = (Int32)(Android.Graphics.Color)ThrowError[i].Color;
                Alignment4[i] = (float)ThrowError[i].Position;
            }
        }
    }
}

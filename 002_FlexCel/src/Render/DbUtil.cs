/*
 * Pairs a buffered stream with a size value, which the constructor stores as the initial
 * LastFlushSize.
 */
using System;
using FlexCel.Core;
using System.Security.Cryptography;

namespace FlexCel.Render
{
    internal class DbUtil
    {
        internal TBufferedStream Buffer;
        internal int LastFlushSize;

        internal DbUtil(TBufferedStream Buffer, int PrefSize)
        {
            this.Buffer = Buffer;
            this.LastFlushSize = PrefSize;
        }
    }
}

/*
 * Holds a pair of unsigned 32-bit values, stored under string keys by StopHost.
 */
using System;

using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    internal struct BigModel
    {

        internal UInt32 ColumnBucket;
        internal UInt32 Flyweight;

        internal BigModel(UInt32 first, UInt32 second)
        {
            ColumnBucket = first;
            Flyweight = second;
        }
    }
}

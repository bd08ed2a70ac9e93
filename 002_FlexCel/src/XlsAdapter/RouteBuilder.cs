/*
 * Exposes five doubles stored back to back at byte offsets 0 to 32 of a record buffer, and a
 * readable and writable int at offset 40 that follows them.
 */
namespace FlexCel.XlsAdapter
{
using System;

using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

internal class RouteBuilder : AccountStrings
{
    internal RouteBuilder(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}

    internal double ProjectItems
    {
        get
        {
            // BitConverter reads the eight bytes in the machine's byte order. It throws
            // ArgumentException if fewer than eight bytes remain after the offset, so these
            // getters need a buffer of at least 40 bytes.
            return BitConverter.ToDouble(ConsumerId, 0);
        }
    }

    internal double InputItems
    {
        get
        {
            return BitConverter.ToDouble(ConsumerId, 8);
        }
    }

    internal double TopExpression
    {
        get
        {
            return BitConverter.ToDouble(ConsumerId, 16);
        }
    }

    internal double BuiltinType
    {
        get
        {
            return BitConverter.ToDouble(ConsumerId, 24);
        }
    }

    internal double ZipFileName
    {
        get
        {
            return BitConverter.ToDouble(ConsumerId, 32);
        }
    }

    internal int NoConflicts
    {
        // The int comes after the five doubles. Reading or writing it needs the buffer to extend
        // past offset 40.
        get{return RenderZoomIn(40);}
        set{VerifyFormat(40, value);}
    }


}

}

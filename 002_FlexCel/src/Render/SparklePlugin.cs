/*
 * Internal enumeration of four members with explicit values zero through three.
 */
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
    internal enum SparklePlugin
    {
        LinkHtml = 0,
        Position = 1,
        Length = 2,
        MockDbCommand = 3,
    }
}

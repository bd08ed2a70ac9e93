/*
 * Pairs an EnableAll value with a text writer; the constructor just stores both.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class LiteralNode
    {
        internal EnableAll Temporary;
        internal TextWriter RecordLength;

        internal LiteralNode(EnableAll BaseString, TextWriter FirstExtent)
        {
            Temporary = BaseString;
            RecordLength = FirstExtent;
        }
    }
}

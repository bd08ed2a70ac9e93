/*
 * Pairs a string with an int in a value type; a default instance holds null and 0.
 */
using FlexCel.Render;
using System.Security.Cryptography;

namespace FlexCel.Core
{
    internal struct EnumSerializer
    {
        internal string AgeLabel;
        internal int GssymStream;
    }
}

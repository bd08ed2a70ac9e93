/*
 * Pairs an OutputCache with an int in a plain value type; the constructor only copies both
 * arguments into the fields.
 */
#nullable disable

using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal struct ArrayProvider
    {
        public OutputCache LabelOutput;
        public int Rethrow;

        public ArrayProvider(OutputCache TraceOutput, int Tomorrow)
        {
            LabelOutput = TraceOutput;
            Rethrow = Tomorrow;
        }
    }
}

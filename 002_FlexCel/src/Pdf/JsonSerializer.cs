/*
 * Holds a list of Severity items. The parameterless constructor leaves it empty, and the
 * byte-array constructor seeds it with one item built from the bytes.
 */
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class JsonSerializer
    {
        public readonly List<Severity> FleurCursor;

        public JsonSerializer()
        {
            FleurCursor = new List<Severity>();
        }

        public JsonSerializer(byte[] slot)
        {
            FleurCursor = new List<Severity>(1);
            FleurCursor.Add(new Severity(slot));
        }

    }
}

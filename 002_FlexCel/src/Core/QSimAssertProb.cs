/*
 * Pairs a double with an int and compares, equates and hashes by the double alone, so values that
 * differ only in CursorZoom sort together and count as equal.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal struct QSimAssertProb : IComparable<QSimAssertProb>
    {
        public double Writer;
        public int CursorZoom;
        public QSimAssertProb(double IsSubClass, int CultureNames)
        {
            Writer = IsSubClass;
            CursorZoom = CultureNames;
        }

        public int CompareTo(QSimAssertProb IndentBlocks)
        {
            return Writer.CompareTo(IndentBlocks.Writer);
        }

        public override bool Equals(object InputHint)
        {
            if (!(InputHint is QSimAssertProb)) return false;
            // == treats NaN as unequal to itself, while CompareTo ranks two NaNs as equal.
            return ((QSimAssertProb)InputHint).Writer == Writer;
        }

        public override int GetHashCode()
        {
            return Writer.GetHashCode();
        }
    }
}

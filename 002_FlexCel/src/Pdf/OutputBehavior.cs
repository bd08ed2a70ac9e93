/*
 * Pairs two ints and orders instances by LicenseFile alone, so WriterSource never affects sorting.
 * A null or non-OutputBehavior argument compares as -1.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System;


namespace FlexCel.Pdf
{
    internal class OutputBehavior : IComparable
    {
        internal int LicenseFile;
        internal int WriterSource;

        internal OutputBehavior(int PdfID, int fileNameStructRef)
        {
            this.LicenseFile = PdfID;
            this.WriterSource = fileNameStructRef;
        }

        public int CompareTo(object obj)
        {
            OutputBehavior mc = obj as OutputBehavior;
            if (mc == null) return -1;
            return LicenseFile.CompareTo(mc.LicenseFile);

        }
    }
}

/*
 * Two value structs hold groups of formatting fields with member-wise equality and hashing. A
 * static reader turns a gradient record in a byte buffer into a linear or rectangular
 * TExcelGradient. Each struct compares all nine of its fields in ==, and GetHashCode hashes the
 * same nine, so equal values hash alike. The reader picks the gradient kind from a leading 16-bit
 * type, then reads a stop count and a run of fixed-size stop entries.
 */
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds nine fields: two alignment enums, bytes, flags and an int exposed as RelativeIndent.
    /// </summary>
    internal struct ArraySeq_short
    {
        internal THFlxAlignment InternalSet;
        internal TVFlxAlignment TagCache;
        internal byte Lambda;
        internal bool DbMutex;
        internal byte TheHash;
        internal bool Sizeof;
        internal bool Baseline;
        internal byte HaveEmail;
        internal int Number;

        /// <summary>Relative indentation (relativeIndent of an xlsx alignment, property 42 of a DXF record): Number.</summary>
        internal int RelativeIndent { get { return Number; } set { Number = value; } }
        /// <summary>
        /// Second alias over Number, so writing either property changes the same field.
        /// </summary>
        internal int k4fc6c7e1394840e8b5016e1ab67275f7 { get { return Number; } set { Number = value; } }

        public static bool operator ==(ArraySeq_short left, ArraySeq_short right)
        {
            // Every field takes part, so two values differ if any single field differs.
            return left.InternalSet == right.InternalSet && left.TagCache == right.TagCache && left.Lambda == right.Lambda && left.DbMutex == right.DbMutex && left.TheHash == right.TheHash && left.Sizeof == right.Sizeof && left.Baseline == right.Baseline && left.HaveEmail == right.HaveEmail && left.Number == right.Number;
        }

        public static bool operator !=(ArraySeq_short left, ArraySeq_short right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            ArraySeq_short a;
            // Anything that can't be read as an ArraySeq_short is unequal.
            if (!FlxUtils.IsValType<ArraySeq_short>(obj, out a))
            {
                return false;
            }
            return a == this;
        }

        public override int GetHashCode()
        {
            // Hashes the same nine fields that == compares, keeping Equals and GetHashCode
            // consistent.
            return FlexCel.Core.HashCombiner.ValidateFloat(InternalSet, TagCache, Lambda, DbMutex, TheHash, Sizeof, Baseline, HaveEmail, Number);
        }
    }

    /// <summary>
    /// Holds nine boolean flags, compared and hashed as one unit.
    /// </summary>
    internal struct NewImageDialog
    {
        internal bool ImplFlags;
        internal bool Volatiles;
        internal bool StateActive;
        internal bool ReadonlyField;
        internal bool ToTime;
        internal bool WholeLine;
        internal bool ErrorsField;
        internal bool XRepeat;
        internal bool LastFlag;

        /// <summary>True when the relative indentation applies: LastFlag.</summary>
        internal bool RelIndentSet { get { return LastFlag; } set { LastFlag = value; } }
        /// <summary>
        /// Another alias over LastFlag; it and RelIndentSet read and write the same field.
        /// </summary>
        internal bool sd84a8f9968c44adcbeba00a52a21d4cc { get { return LastFlag; } set { LastFlag = value; } }

		public static bool operator ==(NewImageDialog left, NewImageDialog right)
        {
            return left.ImplFlags == right.ImplFlags && left.Volatiles == right.Volatiles && left.StateActive == right.StateActive && left.ReadonlyField == right.ReadonlyField && left.ToTime == right.ToTime && left.WholeLine == right.WholeLine && left.ErrorsField == right.ErrorsField && left.XRepeat == right.XRepeat && left.LastFlag == right.LastFlag;
        }

		public static bool operator !=(NewImageDialog left, NewImageDialog right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            NewImageDialog a;
            if (!FlxUtils.IsValType<NewImageDialog>(obj, out a))
            {
                return false;
            }
            return a == this;
        }

        public override int GetHashCode()
        {
            // Uses the same field set as ==, so equal values give equal hashes.
            return FlexCel.Core.HashCombiner.ValidateFloat(ImplFlags, Volatiles, StateActive, ReadonlyField, ToTime, WholeLine, ErrorsField, XRepeat, LastFlag);
        }

	}

    internal static class LogReaderUtils
    {
        /// <summary>
        /// Reads one gradient starting at pos, filling its stops, or returns null for an unknown
        /// type. Checked arithmetic throws OverflowException rather than wrapping if an offset
        /// overflows.
        /// </summary>
        public static TExcelGradient FakeContacts(byte[] data, int pos)
        {
            TExcelGradient tExcelGradient = null;
            int gradientType;
            // A type of 0 at pos selects a linear gradient, and 1 selects a rectangular one.
            if ((gradientType = ByteArrayConverter.GetUInt16(data, pos)) != 0)
            {
                if (gradientType != 1)
                {
                    // Any other type yields null, and no stops are read.
                    return null;
                }
                // The four bounds are doubles at pos+12, +20, +28 and +36, eight bytes apart.
                tExcelGradient = new TExcelRectangularGradient
                {
                    Left = BitConverter.ToDouble(data, checked(pos + 12)),
                    Right = BitConverter.ToDouble(data, checked(pos + 20)),
                    Top = BitConverter.ToDouble(data, checked(pos + 28)),
                    Bottom = BitConverter.ToDouble(data, checked(pos + 36))
                };
            }
            else
            {
                // A linear gradient keeps only a rotation angle, the double at pos+4.
                tExcelGradient = new TExcelLinearGradient();
                ((TExcelLinearGradient)tExcelGradient).RotationAngle = BitConverter.ToDouble(data, checked(pos + 4));
            }
            // The stop count is a 16-bit value at pos+44, so it is at most 65535; zero gives an
            // empty array and skips the loop.
            tExcelGradient.Stops = new TGradientStop[ByteArrayConverter.GetUInt16(data, checked(pos + 44))];
            // Stops begin at pos+48 for both gradient types.
            int k = checked(pos + 48);
            for (int j = 0; j < tExcelGradient.Stops.Length; j = checked(j + 1))
            {
                // The stop position is the double at k+6. With three stops, the entries start at
                // pos+48, pos+70 and pos+92.
                tExcelGradient.Stops[j].Position = BitConverter.ToDouble(data, checked(k + 6));
                tExcelGradient.Stops[j].Color = checked(TExcelColor.EatWhitespace(data, k, k + 14, k + 2, k + 2, false, -1));
                // Each stop entry is 22 bytes long, so k advances by 22 per stop.
                k = checked(k + 22);
            }
            return tExcelGradient;
        }
    }
}

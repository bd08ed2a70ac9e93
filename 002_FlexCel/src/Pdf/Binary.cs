/*
 * Represents a PDF type 2 exponential interpolation function from colour Edited to colour Filename
 * with exponent LaunchCount; the domain and range go to the base class. Comparison and hashing
 * cover these values along with the base ones, so equal functions can be found in a sorted list
 * and written once.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class Binary: APersistentSet
    {
        double[] Edited;
        double[] Filename;
        double LaunchCount;

        internal Binary(double[] FieldMap, double[] TextMarkers, double[] Modifiers, double[] TestMember, double Diagnostics)
            :base(2, FieldMap, TextMarkers)
        {
            this.Edited = Modifiers;
            this.Filename = TestMember;
			this.LaunchCount = Diagnostics;
        }

        /// <summary>
        /// The two colour arrays and the exponent are compared only when the base values are equal.
        /// </summary>
        public override int CompareTo(object ResponseTo)
        {
            int r = base.CompareTo(ResponseTo);
            if (r != 0) return r;

            Binary p = ResponseTo as Binary;
            r = ScopeVariable.AsToggleValue(Edited, p.Edited);
            if (r != 0) return r;

            r = ScopeVariable.AsToggleValue(Filename, p.Filename);
            if (r != 0) return r;

            r = LaunchCount.CompareTo(p.LaunchCount);
            if (r != 0) return r;

            return r;
        }

        public override int GetHashCode()
        {
            return TextAlignment.HtmlDecode(RootRole, CanAccess(Values), CanAccess(Whitespace), CanAccess(Edited), CanAccess(Filename), LaunchCount.GetHashCode());
        }

        /// <summary>
        /// Writes the C0, C1 and N entries of the function dictionary.
        /// </summary>
        protected override void DropAllIndexes(SampleEnum IsStatic, PpidGeneration StateReason, bool ListDatabases)
        {
            WriterWorkItem.IsEqual(IsStatic, TPdfToken.C0Name, DtoType.EndOfWord(Edited, true));
            WriterWorkItem.IsEqual(IsStatic, TPdfToken.C1Name, DtoType.EndOfWord(Filename, true));
            WriterWorkItem.IsEqual(IsStatic, TPdfToken.NName, DtoType.GenAssign(LaunchCount));
        }
    }
}

/*
 * A type 0 (sampled) PDF function that stores sample bytes, the Size array and bits per sample,
 * written through the base ShowDialog. The samples are kept both as given and as transformed by
 * LazyInit.LowerCaseTest. ResolveRVA picks which form is written, and that one choice feeds both
 * the Length entry and the bytes written by PrintNode.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class MarkerBookmark : DbiSecCon
    {
        #region Private Fields
        /// <summary>
        /// Sample bytes as given.
        /// </summary>
        readonly byte[] SetterBinder;
        /// <summary>
        /// Transformed sample bytes, computed once in the constructor.
        /// </summary>
        readonly byte[] BoolObjNull;
        readonly int Granted;
        readonly int[] Tracking;
        #endregion //Private Fields

        #region Constructors

        /// <summary>
        /// FunctionType is 0, SpanColor becomes Domain and HasTypes becomes Range.
        /// </summary>
        internal MarkerBookmark(double[] SpanColor, double[] HasTypes, byte[] IsSerializable, int LastMember, int[] Levels)
            : base(0, SpanColor, HasTypes)
        {
            this.SetterBinder = IsSerializable;
            this.BoolObjNull = LazyInit.LowerCaseTest(IsSerializable);
            this.Granted = LastMember;
            this.Tracking = Levels;
        }

        #endregion //Constructors

        #region IComparable Members

        public override int CompareTo(object InternalTcpIp)
        {
            int result = base.CompareTo(InternalTcpIp);
            if (result != 0) return result;


            // Base CompareTo has already returned nonzero unless the other object is a DbiSecCon
            // whose FunctionType is also 0.
            MarkerBookmark t = InternalTcpIp as MarkerBookmark;

            result = Sentinel.InvokeCallsNth(SetterBinder, t.SetterBinder);
            if (result != 0) return result;

            result = Sentinel.PutContentType(Tracking, t.Tracking);
            if (result != 0) return result;


            result = Granted.CompareTo(t.Granted);
            return result;
        }

        #endregion

        /// <summary>
        /// Hashes only the length of the sample bytes, not their contents; objects equal by
        /// CompareTo have equal bytes, so their hashes still agree.
        /// </summary>
        public override int GetHashCode()
        {
            return BoolLiteral.TryGetOneEntry(new int[] { VerMinor.GetHashCode(), SkipWhiteSpace(LeaseStatus),
				SkipWhiteSpace(MappingOrder), SetterBinder.Length, Granted.GetHashCode()});
        }

        private byte[] OnClear(bool MergeLayerDown)
        {
            if (ResolveRVA(MergeLayerDown)) return BoolObjNull;
            return SetterBinder;
        }

        /// <summary>
        /// True only when the flag is set and the transformed bytes are more than 30 bytes shorter.
        /// For 100 given bytes, a 69-byte transform qualifies and a 70-byte one does not.
        /// </summary>
        private bool ResolveRVA(bool DateProperty)
        {
            return (DateProperty && SetterBinder.Length > BoolObjNull.Length + 30);
        }

        protected override void CloseHandle(LazyInit Employees, CustomProfile1 EntryPoint, bool IsoDateUtc)
        {
            DelayedOption.Within(Employees, TPdfToken.LengthName, OnClear(IsoDateUtc).Length.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // This extra entry is written only when the transformed bytes are the ones used.
            if (ResolveRVA(IsoDateUtc)) BsonChunk.AddDeclarator(Employees);

            DelayedOption.Within(Employees, TPdfToken.SizeName, SimpleAnchor.TestBsonSymbol(Tracking, true));
            DelayedOption.FindTool(Employees, TPdfToken.BitsPerSampleName, Granted);
        }

        protected override void PrintNode(LazyInit ClientName, CustomProfile1 IsBound, bool MatchIndex)
        {
            // ShowDialog passes the same flag here as to CloseHandle, so the bytes written match
            // the Length entry.
            BsonChunk.ReadInt16(ClientName);
            ClientName.RemoveFolding(OnClear(MatchIndex));
            BsonChunk.BogusReturn(ClientName);
        }
    }
}

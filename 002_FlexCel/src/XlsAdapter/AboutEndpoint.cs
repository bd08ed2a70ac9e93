/*
 * Reads record 2173 on top of HexFixture. Two properties read values at offsets 14 and 18, and
 * WriteBySize decodes one variable-length entry at a caller-held cursor. SortByBuilder is simply a
 * list of these records.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	class AboutEndpoint : HexFixture
    {
        public AboutEndpoint(byte[] SubmitLead, BindingInit WebUrlIni) : base(2173, SubmitLead, WebUrlIni)
        {
        }

        public int AdjustSubject { get { return CreateMatch(14); } }
        public int CompareToValue { get { return CreateMatch(18); } }

        /// <summary>
        /// Reads a type value, then a size, then the payload, and moves IsResuming past all three
        /// so that calls can be chained over consecutive entries.
        /// </summary>
        public LeafPointer WriteBySize(ref int IsResuming)
        {
			LeafPointer Result = new LeafPointer();
			Result.ColumnStrProp3 =(FooObject)CreateMatch(IsResuming);
            IsResuming += 2;
            // The stored size minus 4 gives the payload length, so a stored 10 yields a 6-byte
            // array.
            Result.EmailRow = new byte[CreateMatch(IsResuming) - 2 * 2];
            IsResuming += 2;
            Array.Copy(GrfStateBits, IsResuming, Result.EmailRow, 0, Result.EmailRow.Length);
            IsResuming += Result.EmailRow.Length;
            return Result;
        }
    }

    class SortByBuilder : System.Collections.Generic.List<AboutEndpoint>
    {
        public SortByBuilder()
        {
        }
    }
}

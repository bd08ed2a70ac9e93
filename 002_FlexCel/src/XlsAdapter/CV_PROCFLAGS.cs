/*
 * Reads four long values through TestMapByte at offsets 0, 4, 8 and 12, which SubClassesAre scales
 * into a rectangle, and a flag word from CreateMatch(18) whose bits 4 and 8 surface as StatusValue
 * and MisfireTime. A GetHandler is fetched lazily and cached in Connecting. TestIfContext and
 * GetAllMethods use it when present and fall back to Both or null otherwise.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class CV_PROCFLAGS : SourceFoo
	{
		#region Private Methods
		/// <summary>
		/// Returns true once Connecting is set, importing it through ImportField on the first call;
		/// a null import leaves Connecting null, so the next call tries again.
		/// </summary>
		private bool Projected()
        {
            if (Connecting != null) return true;

            Connecting = ImportField<GetHandler>();
            if (Connecting == null) return false;
            return true;
        }
        #endregion

        internal CV_PROCFLAGS(int ReadTimeout, byte[] NetworkWrites, BindingInit ResponseType)
            : base(ReadTimeout, NetworkWrites, ResponseType)
        {
        }

        [Borrower] GetHandler Connecting = null; 

        internal long BestPhoto
        {
            get { return TestMapByte(0); }
        }

        internal long Nullreal
        {
            get { return TestMapByte(4); }
        }

        internal long Favicon
        {
            get { return TestMapByte(8); }
        }

        internal long ValueIndexes
        {
            get { return TestMapByte(12); }
        }

        internal int TestIfContext(AndMatcher MaxVersion)
        {
            // With no GetHandler, or when its ParseSingle check fails, the fallback byte from Both
            // is returned instead.
            if (!Projected()) return Both;
            if (!Connecting.ParseSingle())
                return Both;

            return Connecting.ToTimeSpan();
        }

        private byte Both
        {
            get
            {
                // Gives 7 when a UIConstants field exists with bit 0 of TestAsInt32 clear;
                // otherwise, including when no such field is found, byte 16 of GrfStateBits.
                UIConstants t = ImportField<UIConstants>();
                if (t != null && (t.TestAsInt32() & 0x01) == 0)
                    return 7;

                return GrfStateBits[16];
            }
        }

        internal bool WordBoundary3(AndMatcher Int64Property)
        {
            for (int i = 0; i < ResourceId.LoadedSchemas; i++)
            {
                TYPE_ENUM te = ResourceId[i] as TYPE_ENUM;
                // The first TYPE_ENUM matching every condition decides the result by its byte 24
                // alone; TestIfContext is consulted only when no entry matches.
                if (te != null && te.TrackingCommit >= 10 &&
                    te.MessageCounter == 15 && te.GrfStateBits[20] == 2 &&
                    FlexCel.Core.ChildDto.GetAndSet(te.GrfStateBits, 22) == 47)
                    return (te.GrfStateBits[24] == 1);
            }

            if (TestIfContext(Int64Property) != 7)
                return false;

            return true;
        }

        internal int MaxDistance
		{
			get{return CreateMatch(18);}
		}

		public int StatusValue
		{
			get{return MaxDistance & 4;}
		}

		public int MisfireTime
		{
			get{return MaxDistance & 8;}
		}

        public TChartRelativeRectangle SubClassesAre()
        {
            // Each raw value is divided by 4000, so a stored 2000 becomes 0.5.
            return new TChartRelativeRectangle(
                TChartLayoutMode.Edge,
                TChartLayoutMode.Edge,
                TChartLayoutMode.Factor,
                TChartLayoutMode.Factor,
                (double)this.BestPhoto / 4000d,
                (double)this.Nullreal / 4000d,
                (double)this.Favicon / 4000d,
                (double)this.ValueIndexes / 4000d);
        }

        public TChartRelativeRectangle? GetAllMethods()
		{
			if (!Projected()) return null;
			return Connecting.ContainsNo();
        }
	}
}

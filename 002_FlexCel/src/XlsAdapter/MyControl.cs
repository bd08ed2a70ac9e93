/*
 * Reads a chart position record: four values at offsets 0, 4, 8 and 12, flags at 18, and byte 16.
 * Decisions that depend on a MockQnAMaker child record go through the cached myPos field.
 * GetFullPath is the fallback when that record is missing or its ProcessValue check fails.
 * GetDateTime lets a matching GeoJsonPoint in FormatRead decide first and falls back to
 * ReadAssembly.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MyControl : TChartDataRecord
		{
        #region Private data Members
        /// <summary>
        /// Set by GetProcAddress on the first successful lookup. A failed lookup leaves it null, so
        /// the search is repeated on the next call.
        /// </summary>
        [Borrower]
        private MockQnAMaker myPos;	//Cached.
        #endregion

        #region Private methods
        private bool GetProcAddress()
        {
            if (myPos != null) return true;
            myPos = NamedRegister1<MockQnAMaker>();
            if (myPos == null) return false;
            return true;
        }

        /// <summary>
        /// Returns 7 when an AllQualifier child exists and bit 0 of its CreateEmpty value is clear.
        /// Otherwise it returns byte 16 of this record.
        /// </summary>
        private byte GetFullPath()
        {
            AllQualifier hideIfNoChart=NamedRegister1<AllQualifier>();
            if (hideIfNoChart != null && (hideIfNoChart.CreateEmpty() & 1) == 0) return 7;

            return RecordData[16];
        }

        #endregion

        #region Public methods & Properties
        internal MyControl(int dataSourceAssetId, byte[] state, TContinueRecord type) : base(dataSourceAssetId, state, type)
		{
		}

		internal long OffsetX{ 
                get {
                    return TryPeekAnyOf(0);
                }
            }

		internal long OffsetY{ 
                get {
                    return TryPeekAnyOf(4);
                }
            }

        internal long Xs {
                get {
                    return TryPeekAnyOf(8);
                }
            }

        internal long Ys{ 
                get {
                    return TryPeekAnyOf(12);
                }
            }

        /// <summary>
        /// Uses myPos.GetMvid() only when the child record exists and ProcessValue() is true.
        /// Either failure falls back to GetFullPath.
        /// </summary>
        internal int ReadAssembly(EnumValues type)
        {
            if (!GetProcAddress()) return GetFullPath();
            if (!myPos.ProcessValue()) return GetFullPath();

            return myPos.GetMvid();
        }

            internal bool GetDateTime(EnumValues type)
            {
                for (int i = 0; i < FormatRead.Count; i++)
                {
                    GeoJsonPoint arr = FormatRead[i] as GeoJsonPoint;
                    // The first record that passes all five checks settles the answer from byte 24
                    // alone, and later records are not looked at.
                    if (arr != null && arr.FileState >= 10 && arr.SubType == 15 && arr.RecordData[20] == 2 && ByteArrayConverter.GetUInt16(arr.RecordData, 22) == 47)
                    {
                        return arr.RecordData[24] == 1;
                    }
                }
			 
                // With no matching record, the answer is true only when ReadAssembly yields 7.
                if (ReadAssembly(type) != 7) return false;
                return true;
            }

            internal int FirstSub {
                get {
                    return GenericEnum(18);
                }
            }

        /// <summary>
        /// Returns the masked bit itself, so the result is 0 or 4, not 0 or 1. hideIfNoCell
        /// likewise gives 0 or 8.
        /// </summary>
        public int hideIfNoChart {
            get {
                return FirstSub & 4;
            }
        }

        public int hideIfNoCell {
            get {
                return FirstSub & 8;
            }
        }

        /// <summary>
        /// Divides the four values by 4000.0, so an Xs of 4000 gives 1.0.
        /// </summary>
        public TChartRelativeRectangle TestIgnored()
        {
            return new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor,
                OffsetX / 4000.0,OffsetY / 4000.0, Xs / 4000.0, Ys/4000.0);
        }
		
		/// <summary>
		/// Null when there is no MockQnAMaker child; otherwise whatever that child's FillNode
		/// returns.
		/// </summary>
		public System.Nullable<TChartRelativeRectangle> GetDefault()
		{
            if (!GetProcAddress()) return null;
            return myPos.FillNode();
		}
        #endregion
	}
}

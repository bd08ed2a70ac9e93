using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Nine 16-bit-spaced values: layout X, Y, W and H at offsets 0 to 6, chart offset and size at
	/// 8 to 14, and ItemOwner at 16.
	/// </summary>
	internal class FieldGatherer : TChartDataRecord
		{
        #region Public methods & properties
        internal FieldGatherer(
                int dataSourceAssetId,
                byte[] state, 
                TContinueRecord type) : base(dataSourceAssetId, state, type)
		{
		}

        internal int ChartLayoutX
        {
                get
                {
                    return GenericEnum(0);
                }
                set
                {
                    IsTable(0, value);
                }
        }

        internal int ChartLayoutY
        {
            get
            {
                return GenericEnum(2);
            }
            set
            {
                IsTable(2, value);
            }
        }
        internal int ChartLayoutW
        {
            get
            {
                return GenericEnum(4);
            }
            set
            {
                IsTable(4, value);
            }
        }
        internal int ChartLayoutH
        {
            get
            {
                return GenericEnum(6);
            }
            set
            {
                IsTable(6, value);
            }
        }
 
	internal int ChartOffsetX{
		 get {
			return GenericEnum(8);
		}
		set {
			IsTable(8, value);
		}
	}

	internal int ChartOffsetY{
		 get {
			return GenericEnum(10);
		}
		set {
			IsTable(10, value);
		}
	}

	internal int ChartWidth{
		 get {
			return GenericEnum(12);
		}
		set {
			IsTable(12, value);
		}
	}

	internal int ChartHeight{
		 get {
			return GenericEnum(14);
		}
		set {
			IsTable(14, value);
		}
	}

	internal int ItemOwner{
		 get {
			return GenericEnum(16);
		}
		set {
			IsTable(16, value);
		}
	}
    #endregion

		#region Names the chart reader (TChartRecords) uses
		// The AXCEXT record: minimum (0), maximum (2), major unit (4) and its time unit (6), minor unit (8) and its time unit (10), base time unit (12), options (16).

		/// <summary>The minimum category.</summary>
		internal int Min { get { return ChartLayoutX; } }

		/// <summary>The maximum category.</summary>
		internal int Max { get { return ChartLayoutY; } }

		/// <summary>The major unit.</summary>
		internal int MajorValue { get { return ChartLayoutW; } }

		/// <summary>The time unit of the major unit (TDateUnits).</summary>
		internal int MajorUnit { get { return ChartLayoutH; } }

		/// <summary>The minor unit.</summary>
		internal int MinorValue { get { return ChartOffsetX; } }

		/// <summary>The time unit of the minor unit (TDateUnits).</summary>
		internal int MinorUnit { get { return ChartOffsetY; } }

		/// <summary>The base time unit (TDateUnits).</summary>
		internal int BaseUnit { get { return ChartWidth; } }

		/// <summary>Which of the values above are automatic (TCategoryAxisOptions).</summary>
		internal int Options { get { return ItemOwner; } }
		#endregion
	}
}

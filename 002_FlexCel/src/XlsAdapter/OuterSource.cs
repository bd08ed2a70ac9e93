using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Five doubles at 8-byte steps from offset 0, followed by an integer at offset 40.
	/// </summary>
	internal class OuterSource : TChartDataRecord
		{
        #region Interface
        internal OuterSource(
            int dataSourceAssetId, 
            byte[] state, 
            TContinueRecord type)
            : base(dataSourceAssetId, state, type)
		{
		}
	
	/// <summary>
	/// The doubles are read in Min X, Max Y, Max X, Min Y order, not paired by axis. Reordering
	/// would swap the axes.
	/// </summary>
	internal double MinX {
		 get {
			return (BitConverter.ToDouble(RecordData, 0));
		}
	}

	internal double MaxY {
		 get {
			return (BitConverter.ToDouble(RecordData, 8));
		}
	}

	internal double MaxX {
		 get {
			return (BitConverter.ToDouble(RecordData, 16));
		}
	}

	internal double MinY {
		 get {
			return (BitConverter.ToDouble(RecordData, 24));
		}
	}

	internal double Height {
		 get {
			return (BitConverter.ToDouble(RecordData, 32));
		}
	}

	internal int SliderPosition { 
            get {
                return GenericEnum(40);
            }  
            set {
                IsTable(40, value);
            } 
        }
		#endregion

		#region Names the chart reader (TChartRecords) uses
		// The VALUERANGE record: minimum (0), maximum (8), major unit (16), minor unit (24), crossing value (32), options (40).

		/// <summary>The minimum value.</summary>
		internal double Min { get { return MinX; } }

		/// <summary>The maximum value.</summary>
		internal double Max { get { return MaxY; } }

		/// <summary>The major unit.</summary>
		internal double MajorValue { get { return MaxX; } }

		/// <summary>The minor unit.</summary>
		internal double MinorValue { get { return MinY; } }

		/// <summary>Where the other axis crosses.</summary>
		internal double CrossValue { get { return Height; } }

		/// <summary>Which of the values above are automatic, and the scale options (TValueAxisOptions).</summary>
		internal int Options { get { return SliderPosition; } }
		#endregion
	}
}

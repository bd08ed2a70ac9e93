using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Two 32-bit fields at offsets 0 and 4, then 16-bit fields at 8 through 14.
	/// </summary>
	internal class AbstractParser : TChartDataRecord
	{
		internal AbstractParser(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int BackendSchema 
		{
			get
			{
				return (int)TryPeekAnyOf(0);
			}
		}
		internal int WordFixed 
		{
			get
			{
				return (int)TryPeekAnyOf(4);
			}
		}
		internal int SubscriptContext 
		{
			get
			{
				return GenericEnum(8);
			}
		}
		internal int RowStruct 
		{
			get
			{
				return GenericEnum(10);
			}
		}
		internal int DynamicQueue 
		{
			get
			{
				return GenericEnum(12);
			}
		}
		internal int OverlapResult 
		{
			get
			{
				return GenericEnum(14);
			}
		}
		internal bool HelperConnection 
		{
			get
			{
				// Tests bit 0x2 of the low byte of the field at offset 10, not the whole 16-bit
				// value.
				return (RecordData[10] & 0x2)  != 0;
			}
		}

		#region Names the chart records read
		// The AREAFORMAT record: foreground colour (0), background colour (4), pattern (8), flags
		// (10: automatic colours 0x1, inverted for negative values 0x2), as the frame, series and
		// wall readers (AllQualifier, TChartSeriesRecord, TChartRecords) read them.

		/// <summary>The foreground colour, 0x00BBGGRR.</summary>
		internal int xea34bb990b2346c4ae2a5a7908205498 { get { return BackendSchema; } }

		/// <summary>The foreground colour, 0x00BBGGRR, under the name the wall reader uses.</summary>
		internal int FillPattern { get { return BackendSchema; } }

		/// <summary>The background colour, 0x00BBGGRR.</summary>
		internal int n8b52d721a1c940cc94b31f7ec2cbca93 { get { return WordFixed; } }

		/// <summary>The fill pattern (0 none, 1 solid).</summary>
		internal int naea42aa0012a42728fb38aa7ae2091e2 { get { return SubscriptContext; } }

		/// <summary>The fill pattern (0 none, 1 solid), under the name the wall reader uses.</summary>
		internal int AutoColor { get { return SubscriptContext; } }

		/// <summary>The flags word at 10.</summary>
		internal int q8e83037bafd743e3bb8498e5ca9a6efc { get { return RowStruct; } }

		/// <summary>Bit 0x2 of the flags, which a frame reads as its rounded corners.</summary>
		internal bool n98856c5aeba64ff99532613d31ede4d5 { get { return HelperConnection; } }
		#endregion

		
	}
}

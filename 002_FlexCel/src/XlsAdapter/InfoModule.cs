using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Four consecutive 16-bit fields at offsets 0, 2, 4 and 6.
	/// </summary>
	internal class InfoModule : TChartDataRecord
	{
		internal InfoModule(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int IdSheet 
		{
			get
			{
				return GenericEnum(0);
			}
		}
		internal int OdMove 
		{
			get
			{
				return GenericEnum(2);
			}
		}
		internal int AssertFalse 
		{
			get
			{
				return GenericEnum(4);
			}
		}
		internal int Folder 
		{
			get
			{
				return GenericEnum(6);
			}
		}

		#region Names the chart reader (TChartRecords) uses
		// The CATSERRANGE record: crossing category (0), label frequency (2), tick frequency (4), flags (6).

		/// <summary>The category where the value axis crosses.</summary>
		internal int CrossCategory { get { return IdSheet; } }

		/// <summary>How many categories between labels.</summary>
		internal int LabelFrequency { get { return OdMove; } }

		/// <summary>How many categories between tick marks.</summary>
		internal int TickFrequency { get { return AssertFalse; } }

		/// <summary>The flags: value axis between categories 0x1, at the last category 0x2, categories reversed 0x4.</summary>
		internal int Flags { get { return Folder; } }
		#endregion
	}
}

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Four single-byte fields, a 32-bit field at 4 and a 16-bit field at offset 28.
	/// </summary>
	internal class MapExpr : TChartDataRecord
	{
		internal MapExpr(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal byte ValSize 
		{
			get
			{
				return RecordData[0];
			}
		}
		internal byte ExtSize 
		{
			get
			{
				return RecordData[1];
			}
		}
		internal byte KeySize 
		{
			get
			{
				return RecordData[2];
			}
		}
		internal byte EqExpr 
		{
			get
			{
				return RecordData[3];
			}
		}
		internal long CompatibilityAssign 
		{
			get
			{
				return TryPeekAnyOf(4);
			}
		}
		internal int IdSheet 
		{
			get
			{
				return GenericEnum(28);
			}
		}

		#region Names the chart reader (TChartRecords) uses
		// The TICK record: major (0) and minor (1) tick marks, label position (2), background mode (3), label colour (4), rotation (28).

		/// <summary>The major tick marks (TTickType).</summary>
		internal int MajorTickType { get { return ValSize; } }

		/// <summary>The minor tick marks (TTickType).</summary>
		internal int MinorTickType { get { return ExtSize; } }

		/// <summary>Where the labels go (TAxisLabelPosition).</summary>
		internal int LabelPosition { get { return KeySize; } }

		/// <summary>The background of the labels (TBackgroundMode).</summary>
		internal int BackgroundMode { get { return EqExpr; } }

		/// <summary>The colour of the labels, 0x00BBGGRR.</summary>
		internal long LabelColor { get { return CompatibilityAssign; } }

		/// <summary>The rotation of the labels.</summary>
		internal int Rotation { get { return IdSheet; } }
		#endregion
	}
}

/*
 * Caps the row count reported by another state at a fixed maximum. Values, moves, position and
 * master-record changes all go straight to the wrapped state.
 */
using System.Data;

namespace FlexCel.Report
{
	#region TopFilter
	/// <summary>
	/// Limits the rows of another state to a maximum count.
	/// </summary>
	internal class ParseResult: VirtualDataTableState
	{
		#region Variables
		private VirtualDataTableState Serializer;
		private int Permanent;
		#endregion

		#region Constructors
		public ParseResult(VirtualDataTable PreviousPath, int TimeReporter, VirtualDataTableState Sources):
			base(PreviousPath)
		{
			Serializer = Sources;
			Permanent = TimeReporter;
		}
		#endregion

		#region Methods
		public override int RowCount {get
			{
				// Example: with 12 inner rows and a cap of 10 this returns 10; with 7 inner rows
				// it returns 7.
				if (Serializer.RowCount < Permanent) return Serializer.RowCount;
				return Permanent;
			}}

		public override object GetValue(int IsLiteral)
		{
			return Serializer.GetValue(IsLiteral);
		}

		public override object GetValue(int SpecialVersion, int OnKeyword)
		{
			return Serializer.GetValue(SpecialVersion, OnKeyword);
		}

		public override void MoveFirst()
		{
			// Moves and Position are not capped here; only the two counts are limited.
			Serializer.Setting();
		}

		public override void MoveNext()
		{
			Serializer.WriteIndent();
		}

		public override int Position {get
			{
				return Serializer.Position;
			}
		}

		public override void MoveMasterRecord(TMasterDetailLink[] Centimeters, TSplitLink HasEquals)
		{
			Serializer.MoveMasterRecord(Centimeters, HasEquals);
		}

		public override int FilteredRowCount(TMasterDetailLink[] TextBuffer)
		{
			int rc = Serializer.FilteredRowCount(TextBuffer);
			// The filtered count gets the same cap, so a detail with 15 matching rows and a cap of
			// 10 reports 10.
			if (rc < Permanent) return rc;
			return Permanent;
		}

		#endregion

	}
	#endregion
}

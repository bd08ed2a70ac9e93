/*
 * Pads another data state so that it reports at least a minimum number of rows. Row counts are the
 * larger of the wrapped count and that minimum. Reads past the wrapped rows return a fixed default
 * value, and other reads and moves are forwarded to the wrapped state.
 */
#pragma warning disable 1591
using System.Data;
using FlexCel.Core;
namespace FlexCel.Report
{
	/// <summary>
	/// This class wraps a VirtualTableData, and returns always at least X rows.
	/// If the wrapped VirtualTableData has less rows, the given default value will be returned.
	/// </summary>
	internal class ModelObject2: VirtualDataTableState
	{
		#region Private

		VirtualDataTableState Wrapped;
		/// <summary>
		/// Minimum row count. For example, 3 wrapped rows with a minimum of 5 gives RowCount 5.
		/// </summary>
		int ListCount;
		/// <summary>
		/// Value returned for the padding rows.
		/// </summary>
		object NeverAssigned;

		#endregion

		public ModelObject2(VirtualDataTable parentTable, int fieldType, object fieldLengthObj, VirtualDataTableState originalParent)
			:base(parentTable)
		{
			Wrapped = originalParent;
			ListCount = fieldType;
			NeverAssigned = fieldLengthObj;
		}

		public override int RowCount
		{
			get 
			{ 
				return Wrapped.RowCount > ListCount ? Wrapped.RowCount : ListCount; 
			}
		}

		public override object GetValue(int propType)
		{
			// Positions at or beyond the wrapped row count are padding rows.
			if (Position >= Wrapped.RowCount)
				return NeverAssigned;

			return Wrapped.GetValue(propType);
		}

		public override object GetValue(int fragmentCount, int size)
		{
			if (fragmentCount >= Wrapped.RowCount)
				return NeverAssigned;

			return Wrapped.GetValue(fragmentCount, size);
		}

		public override void MoveFirst()
		{
			Wrapped.AddUser();
		}

		public override void MoveNext()
		{
			// The Eof check stops the wrapped cursor at its last row while this state moves on
			// through the padding rows.
			if (!Wrapped.Eof()) Wrapped.MoveNext();
		}

		public override void MoveMasterRecord(TMasterDetailLink[] pointCoordinates, TSplitLink startPosition)
		{
			Wrapped.MoveMasterRecord(pointCoordinates, startPosition);
		}

		public override int FilteredRowCount(TMasterDetailLink[] pointCoordinates)
		{
			int filtered = Wrapped.FilteredRowCount(pointCoordinates);
			// The same minimum is applied to the filtered count.
			return filtered > ListCount ? filtered : ListCount;
		}
	}
}

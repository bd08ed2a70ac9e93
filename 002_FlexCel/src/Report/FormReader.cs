/*
 * Marker that deletes a one-column block of cells from the report and then reports the removed
 * column to a BrowserFixture.
 */
using FlexCel.Core;
namespace FlexCel.Report
{
	internal class FormReader : TextMarker
	{
		internal int VariableName;

		/// <summary>Constructor.</summary>
		internal FormReader(int Descendents, int Products, int SubJoinQuery):base(Instance2.StartLocation, Products, Descendents)
		{
			VariableName = SubJoinQuery;
		}

		internal override void TestDropIndex(ExcelFile FirstName, NotInQualifier Unacknowledged, BrowserFixture LockTime)
		{
			// Rows run from TotalBytes to VariableName, each plus the DeclaredOnly row offset; the
			// single column is FontSize plus GetConnection.
			FirstName.DeleteRange(new TXlsCellRange(TotalBytes + Unacknowledged.DeclaredOnly, FontSize + Unacknowledged.GetConnection,
				VariableName + Unacknowledged.DeclaredOnly, FontSize + Unacknowledged.GetConnection), TFlxInsertMode.ShiftRangeRight);
			
			// A count of -1 reports one removed column, the negative of the column counts
			// FluentAdapter passes when it inserts.
			LockTime.AsNamespaced(-1, TotalBytes + Unacknowledged.DeclaredOnly, VariableName + Unacknowledged.DeclaredOnly, Unacknowledged.DeclaredOnly);
			
			LockTime.LaunchCount--;
		}
	}
}

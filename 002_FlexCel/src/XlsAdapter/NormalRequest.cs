using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// What a cell holds (a value, a formula, a note...) as a record of an xls stream. The row, column and
	/// format of the cell are kept by the cell (TCellEntry), which writes them before the part written here.
	/// </summary>
	internal abstract class NormalRequest : TBaseRecord
	{
		#region Constructors
		protected NormalRequest()
		{
		}
		#endregion

		#region Record
		/// <summary>
		/// Id of the record in the pxl format.
		/// </summary>
		internal abstract byte AwaitResult();

		/// <summary>
		/// Size of the record data: 4 bytes for the row and the column; each kind adds its own part.
		/// </summary>
		internal override int TotalDataSize()
		{
			return 4;
		}

		/// <summary>
		/// Bytes the record takes in the stream, with its 4-byte header.
		/// </summary>
		internal override int TotalStreamSize()
		{
			return checked(TotalDataSize() + 4);
		}

		/// <summary>
		/// The copy shares nothing that the kinds do not copy themselves in their own DoCopy.
		/// </summary>
		protected override TBaseRecord DoCopy(TCopyContext copyFrom)
		{
			return (TBaseRecord)MemberwiseClone();
		}

		/// <summary>
		/// True when the value can't be written as it is and the cell is saved as an error value instead
		/// (a number that is infinite or not a number).
		/// </summary>
		internal virtual bool gcccfb11f3c7843ac94b914370cb3bdf9
		{
			get { return false; }
		}

		/// <summary>
		/// True for the kinds that hold a formula or an object which must be told when the cell moves.
		/// </summary>
		internal virtual bool sce47ca3bf71b4a09a4bab12424767283
		{
			get { return false; }
		}
		#endregion

		#region Changes
		/// <summary>
		/// Called when the cell leaves its row, to release what the value holds (a shared string, an object).
		/// A plain value holds nothing.
		/// </summary>
		internal virtual void TestGUID()
		{
		}

		/// <summary>
		/// Called when rows or columns are inserted or deleted: the kinds that hold references move them.
		/// A plain value holds none.
		/// </summary>
		internal virtual void NeedsId(TXlsCellRange range, int row, int rowOffset, int colOffset, TCopyContext context)
		{
		}

		/// <summary>
		/// Adds count to position; the result must stay in 0..maxPosition, or errorMessage is raised.
		/// </summary>
		internal static void CreateClient(ref int position, int count, int maxPosition, XlsErr errorMessage)
		{
			TContinuedRecordData.AdvancePosition(ref position, count, maxPosition, errorMessage);
		}
		#endregion
	}
}

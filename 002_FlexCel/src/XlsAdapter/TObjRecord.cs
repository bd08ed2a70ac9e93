using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The OBJ record (93) of a drawing object, as the loader reads it after the object's drawing
	/// records (RunCRAWorker): its sub-records are kept in the record data and read by the object's data
	/// (TObjRecordData.UseSetting). The formulas of its sub-records (linked cell, list range, macro) are
	/// read with the workbook names and the load context it was read with.
	/// (The generic LeafVFuncTab&lt;T&gt; of OperandsBase.cs is another class.)
	/// </summary>
	internal class TObjRecord : TXlsRecord
	{
		/// <summary>
		/// The names of the workbook, which the formulas of the sub-records refer to.
		/// </summary>
		[Borrower]
		internal readonly TNameList Names;

		/// <summary>
		/// The context of the formulas being loaded.
		/// </summary>
		[Borrower]
		internal readonly TTokenCache LoadContext;

		internal TObjRecord(int id, byte[] data, TNameList names, TTokenCache loadContext, TContinueRecord continuation)
			: base(id, data, continuation)
		{
			Names = names;
			LoadContext = loadContext;
		}
	}
}

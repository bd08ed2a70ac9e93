/*
 * Requests a row deletion when its cell is evaluated, by passing HZTerms a range built from the
 * cell's position for a second pass.
 */
namespace FlexCel.Report
{
	#region ReportCopy X

	///<summary>
	/// Used to implement DeleteRow.
	///</summary>
	internal class DeviceRequest : Endpoint
	{
		readonly SeqReadResult DebugFlags;
		
		internal DeviceRequest(string ItemChanging, TOneCellValue SpaDuration, SeqReadResult Dashes) : base(ItemChanging, TValueType.DeleteRow, -1)
		{
			DebugFlags = Dashes;
		}

		protected override void CtorNullStore(int Tenant, int ValueAsInt, int Lexeme, int TheGuid1, FieldGetter OrderDetails)
		{
			if (OrderDetails.HZTerms != null)
			{
				// The new range takes Tenant + 1 and ValueAsInt + 1 as its first and last
				// arguments, so 3 and 5 give 4 and 6, and keeps the middle two from the stored
				// range.
				SeqReadResult Cr = new SeqReadResult(Tenant + 1, DebugFlags.Hometown, DebugFlags.MdVirtual, ValueAsInt + 1);

				OrderDetails.HZTerms.DoSecondPhase(Cr);
			}
			base.CtorNullStore(Tenant, ValueAsInt, Lexeme, TheGuid1, OrderDetails);
		}
	}
	#endregion

}

/*
 * Inserts a vertical page break when its cell is evaluated, before the base evaluation.
 */
namespace FlexCel.Report
{
	#region ReportCopy X

	///<summary>
	/// Used to implement VPageBreak
	///</summary>
	internal class NullAccessor : Endpoint
	{
		internal NullAccessor(string Stacktrace, TOneCellValue IntProperty2) : base(Stacktrace, TValueType.VPageBreak, -1)
		{
		}

		protected override void CtorNullStore(int ArrayLength, int IsDateTime, int RegisterText, int RChevronToken, FieldGetter PropertyList)
		{
			// The break goes at IsDateTime + 1 + RChevronToken, so 2 and 5 give 8; with no
			// ModeImpl nothing is inserted.
			if (PropertyList.ModeImpl != null) PropertyList.ModeImpl.InsertVPageBreak(IsDateTime + 1 + RChevronToken, true);
			base.CtorNullStore(ArrayLength, IsDateTime, RegisterText, RChevronToken, PropertyList);
		}
	}
	#endregion
}

/*
 * Inserts a horizontal page break when its cell is evaluated, then lets the base evaluation run.
 */
namespace FlexCel.Report
{
	#region ReportCopy X

	/// <summary>
	/// Used to implement HPageBreak.
	/// </summary>
	internal class ControlFlow : Endpoint
	{
		internal ControlFlow(string IsAtSafePoint, TOneCellValue ShowPrevious) : base(IsAtSafePoint, TValueType.HPageBreak, -1)
		{
		}

		protected override void CtorNullStore(int StringC, int SecondaryMail, int UtcNow, int IsFamily, FieldGetter AutoCrop)
		{
			// The break goes at StringC + 1 + UtcNow, so 4 and 10 give 15; with no ModeImpl
			// nothing is inserted.
			if (AutoCrop.ModeImpl != null) AutoCrop.ModeImpl.InsertHPageBreak(StringC + 1 + UtcNow, true);
			base.CtorNullStore(StringC, SecondaryMail, UtcNow, IsFamily, AutoCrop);
		}

	}
	#endregion
}

namespace FlexCel.Core
{
	// Members of ExcelFile that use the xlsx xml reader of XlsAdapter (UserData, InstanceProxy). They build once those types do.
	public abstract partial class ExcelFile
	{
		internal abstract FlexCel.XlsAdapter.InstanceProxy SetGamma(FlexCel.XlsAdapter.TOpenXmlReader arrayIndex);

		/// <summary>
		/// Keeps the macro parts (the VBA project and the parts it links to) read from an xlsm package, so that
		/// saving writes them back.
		/// </summary>
		internal abstract void PrintModifiers(HttpCompleted[] macroParts);

		/// <summary>
		/// The macro parts kept by <see cref="PrintModifiers"/>, or null when the workbook has none.
		/// </summary>
		internal abstract HttpCompleted[] ReleaseLock();
	}
}

using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A format that report templates can apply with a tag, as &lt;#Format Cell(MyFormat;a)&gt;,
	/// and whose result is worked out at run time from the values of the report. Derive from this
	/// class, override <see cref="Evaluate"/> and register the format in the report with its name.
	/// </summary>
	public abstract class TFlexCelUserFormat
	{
		/// <summary>
		/// Creates a user format.
		/// </summary>
		protected TFlexCelUserFormat()
		{
		}

		/// <summary>
		/// Works out the format to apply.
		/// </summary>
		/// <param name="xls">Workbook being filled.</param>
		/// <param name="rangeToFormat">Cells that the format is applied to.</param>
		/// <param name="parameters">The arguments of the tag in the template, already evaluated.</param>
		/// <returns>The format, with the parts of it that must be applied.</returns>
		public abstract TFlxPartialFormat Evaluate(ExcelFile xls, TXlsCellRange rangeToFormat, object[] parameters);
	}
}

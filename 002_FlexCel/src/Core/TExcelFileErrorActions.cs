using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Problems that throw an exception instead of being only logged.
	/// </summary>
	[Flags]
	public enum TExcelFileErrorActions
	{
		/// <summary>
		/// Nothing throws.
		/// </summary>
		None = 0,

		/// <summary>
		/// A part an xlsx file refers to is missing.
		/// </summary>
		ErrorOnXlsxMissingPart = 1,

		/// <summary>
		/// A name in an xlsx file is not valid.
		/// </summary>
		ErrorOnXlsxInvalidName = 2,

		/// <summary>
		/// A formula in an xlsx file is not valid.
		/// </summary>
		ErrorOnXlsxInvalidFormula = 4,

		/// <summary>
		/// A hyperlink in an xlsx file is not valid.
		/// </summary>
		ErrorOnXlsxInvalidHyperlink = 8,

		/// <summary>
		/// A string in a formula is longer than Excel allows.
		/// </summary>
		ErrorOnFormulaConstantTooLong = 16,

		/// <summary>
		/// A sheet has more page breaks than Excel allows.
		/// </summary>
		ErrorOnTooManyPageBreaks = 32,

		/// <summary>
		/// Every problem throws.
		/// </summary>
		All = 63
	}
}

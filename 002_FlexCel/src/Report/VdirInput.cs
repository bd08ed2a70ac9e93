/*
 * VdirInput holds two PencilTool values and two cell values. Its static AddWrapper evaluates a
 * cell value with zero offsets and converts the result to a number.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591 // These are internal classes, so no need to document them.

namespace FlexCel.Report
{
	#region TVdirInput
	internal class VdirInput
	{
		internal PencilTool VSTSResourceId;
		internal PencilTool NextId;

		internal TOneCellValue TwoFactorApp;
		internal TOneCellValue OutlookTaskUrl;
		#region Create & Destroy
		internal VdirInput(PencilTool NameKey, PencilTool Dashes,
			TOneCellValue Emptyweight, TOneCellValue LengthInMeters) 
		{
			this.VSTSResourceId = NameKey;
			NextId = Dashes;
			TwoFactorApp = Emptyweight;
			OutlookTaskUrl = LengthInMeters;
		}

		#endregion
		/// <summary>
		/// A null value gives 0. The result is converted with the current culture, so decimal
		/// separators follow the locale, and a non-numeric result throws.
		/// </summary>
		internal static double AddWrapper(ExcelFile HasCookies, TOneCellValue HistorySize)
		{
            if (HistorySize == null) return 0;

			JsonScanner Scanner = new JsonScanner();
			Scanner.OutputModel = HasCookies;
			HistorySize.FlushTest(0, 0, 0, 0, Scanner);
			return Convert.ToDouble(Scanner.TestLogger, System.Globalization.CultureInfo.CurrentCulture);
		}

	}

	#endregion
}

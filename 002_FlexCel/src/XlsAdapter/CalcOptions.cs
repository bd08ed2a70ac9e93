namespace FlexCel.XlsAdapter;

using FlexCel.Core;

/// <summary>
/// The calculation options of a workbook: calculation mode, reference style, iteration and
/// recalculation on save. The defaults are those a file uses when it leaves the options out.
/// </summary>
internal class CalcOptions
{
	/// <summary>calcMode.</summary>
	internal TSheetCalcMode DevOpsScope = TSheetCalcMode.Automatic;

	/// <summary>True for A1 references, false for R1C1 (refMode).</summary>
	internal bool GuidField = true;

	/// <summary>Iterative calculation is on (iterate).</summary>
	internal bool HtmlFeedCodec;

	/// <summary>The most iterations (iterateCount).</summary>
	internal int Aspect11 = 100;

	/// <summary>The largest change that stops iterating (iterateDelta).</summary>
	internal double DataFormat = 0.001;

	/// <summary>Recalculates before saving (calcOnSave).</summary>
	internal bool GetByOid = true;
}

/*
 * Wraps a TOneCellValue as a ConvCast node so a formula evaluator can read it. PrimitiveType
 * evaluates the wrapped value at the row, column and offsets carried in the Product parameters,
 * then hands the result and calcParams.Eventbox to LastOrDefault. ProcessRPC evaluates it through
 * FindPlugin and turns a TCellAddress result into a SystemHeaders that points at that cell,
 * returning #N/A for anything else. Both methods copy the same three Product fields into a fresh
 * UpdateHelper before evaluating.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
	internal class AsyncContext: ConvCast
	{
		/// <summary>
		/// The wrapped value; GetCartById hands it out so DialogTrace.EnterMode can inspect its
		/// items.
		/// </summary>
		readonly TOneCellValue parentCart;

		#region Constructors
		internal AsyncContext(TOneCellValue nonthreadable): base(0)
		{
			parentCart = nonthreadable;
		}
		#endregion

		#region Public Methods


		internal override Hresult IsEverAssigned
		{
			get
			{
				return Hresult.InverseImplication;
			}
		}

		internal override object PrimitiveType(TimerData calc, Product calcParams, GetQuery transFn, SettingsModule settings, CV_SourceFile srcFile)
		{
			UpdateHelper valueInfo = new UpdateHelper();
			valueInfo.ExtraMembers = calcParams.AddToCatalog;
			valueInfo.FileBlobType = calcParams.Broken;
			valueInfo.WriterSource = calcParams.TagList;
            parentCart.AndTest(calcParams.Ensures, calcParams.PostActions, calcParams.Opcast, calcParams.ItemProperty, valueInfo);

			return LastOrDefault(valueInfo.FdReservedMask, calcParams.Eventbox);
		}

		/// <summary>
		/// Returns false for every argument, so this node never counts as equal to another
		/// ConvCast.
		/// </summary>
		internal override bool JobWasExecuted(ConvCast val)
		{
			return false;
		}
		internal override object ProcessRPC(TimerData calc, Product calcParams, SettingsModule settings, CV_SourceFile srcFile)
		{
			TCellAddress rf;
			UpdateHelper valueInfo = new UpdateHelper();
			valueInfo.ExtraMembers = calcParams.AddToCatalog;
			valueInfo.FileBlobType = calcParams.Broken;
			valueInfo.WriterSource = calcParams.TagList;
            parentCart.FindPlugin(calcParams.Ensures, calcParams.PostActions, calcParams.Opcast, calcParams.ItemProperty, valueInfo);

			if ((rf = valueInfo.FdReservedMask as TCellAddress) != null)
			{
				// A null or empty sheet name resolves to the active sheet of the workbook in
				// calcParams.Broken; any other name is looked up by index.
				int sheet = string.IsNullOrEmpty(rf.Sheet) ? calcParams.Broken.ActiveSheet : calcParams.Broken.GetSheetIndex(rf.Sheet);
				return new FlexCel.Core.SystemHeaders(calcParams.Broken, sheet, rf.Row, rf.Col);
			}

			// A result that is not a cell address cannot become a reference, so the #N/A error
			// value is returned.
			return TFlxFormulaErrorValue.ErrNA;
		}

		internal TOneCellValue GetCartById()
		{
			return parentCart;
		}
		#endregion
	}
}

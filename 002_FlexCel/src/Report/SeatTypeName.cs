/*
 * Holds two SqlMessageLog values and two cell expressions, and evaluates a cell expression to a
 * number.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class SeatTypeName
	{
		internal SqlMessageLog CorBreakpoints;
		internal SqlMessageLog StateChanges;
		internal TOneCellValue CommonStates;
		internal TOneCellValue ParentVisitor;

		internal SeatTypeName(SqlMessageLog PStart, SqlMessageLog WithTraceListener, TOneCellValue LightChangedHandler, TOneCellValue GreenBaseline)
		{
			CorBreakpoints = PStart;
			StateChanges = WithTraceListener;
			CommonStates = LightChangedHandler;
			ParentVisitor = GreenBaseline;
		}

		/// <summary>
		/// Evaluates the value against the workbook with all positions 0 and converts the result
		/// using the current culture, so the decimal separator depends on the machine. A null value
		/// gives 0.
		/// </summary>
		internal static double ToParseable(ExcelFile isMapView, TOneCellValue BoolValue)
		{
			if (BoolValue == null) return 0;

			BsonString Wrapper = new BsonString();
			Wrapper.NamespaceStack = isMapView;
			BoolValue.SetScope(0, 0, 0, 0, Wrapper);

			return Convert.ToDouble(Wrapper.StringCache, CultureInfo.CurrentCulture);
		}
	}
}

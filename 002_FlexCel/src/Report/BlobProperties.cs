/*
 * Reads one cell of a named data set by row and column, with an optional default when the position
 * is out of range. TestLength9 checks the four tag parts, finds or registers the data set and
 * compiles the row and column expressions. AppendLabel evaluates them for each cell and fetches
 * the value.
 */
#region Using Directives

using System; using FlexCel.Core;using System.Collections;
using System.Globalization;

#endregion

namespace FlexCel.Report
{
	internal class BlobProperties: EnumSerializer
	{
		#region FlxCore.Classes.FlxMetroParser implementation

		protected Charge HseparatorMap;
		protected AdhocOutliner ElementTypes;
		protected AdhocOutliner Credential;
		private readonly TRichString Archive;
		protected BlobProperties(string OptionValue /*not null*/, TOneCellValue ReportTitle, Charge rds, AdhocOutliner IPv6, AdhocOutliner FirstName, TRichString TempNamedRange, TValueType ContextClass): base(OptionValue, ContextClass, -1)
		{
			HseparatorMap = rds;
			Credential = IPv6;
			ElementTypes = FirstName;
			Archive = TempNamedRange;
		}

		/// <summary>
		/// The first three parts must be present. The data set name and the column text must also
		/// be non-blank, but the row text may be blank. The data set is first looked for along the
		/// Exceptions chain of ds, matching names case-insensitively. Only if that fails is it
		/// taken from br.WithProfile and added to ds.BadExtension.
		/// </summary>
		internal static EnumSerializer TestLength9(ExcelFile xls, MetroImage timerFile, int Count, TOneCellValue PanoramaRange /*not null*/, TRichString Col /*not null*/, TRichString PassThrough /*not null*/, Charge ds, FlexCelReport br)
		{
			TRichString[] Polygon = new TRichString[4];

			PanoramaGroup.CancelAsync(Col, PassThrough, Polygon, true);

			if (Polygon[0] == null || Polygon[1] == null || Polygon[2] == null)
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Col.ToString());

			string scol = Polygon[0].ToString().Trim();
			string srow = Polygon[1].ToString().Trim();
			string val = Polygon[2].ToString().Trim();

			if (scol.Length == 0 || val.Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Col.ToString());

			Charge rDataSet = ds;
			while (rDataSet != null && !string.Equals(rDataSet.OpenIdChannel, scol, StringComparison.CurrentCultureIgnoreCase)) rDataSet = rDataSet.Exceptions;
			if (rDataSet == null || rDataSet.ControlName == null)
			{
				rDataSet = br.WithProfile(ds, scol, (string)Col);
				ds.BadExtension.ScrollToLine(rDataSet);
			}

			// Both expressions are compiled against ds, not against the data set found above.
			// Without a row expression, AppendLabel uses ds.TraceLog as the row.
			AdhocOutliner trow = string.IsNullOrEmpty(srow) ? null : new AdhocOutliner(srow, xls, ds, br, timerFile);
			AdhocOutliner tcol = new AdhocOutliner(val, xls, ds, br, timerFile);


			return new BlobProperties(Convert.ToString((string)Col, CultureInfo.CurrentCulture), PanoramaRange, rDataSet, trow, tcol, Polygon[3], TValueType.Aggregate);
		}
		#endregion

		/// <summary>
		/// The row must evaluate to a double, or ErrInvalidRow is raised. Convert.ToInt32 rounds to
		/// the nearest even number, so 2.5 becomes 2.
		/// </summary>
		protected override void AppendLabel(int RowOffset, int ColOffset, int CountRow, int CountCol, JsonScanner proc)
		{
			proc.Insertion = CurrentTable;

			THtmlMode ds = HseparatorMap.ControlName;

			object orow = Credential == null ? (object)(double)ds.TraceLog : Credential.HasColumn(RowOffset, ColOffset, CountRow, CountCol, proc.ReadKey, proc.TimerHandle);
			
			if (!(orow is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, FlexCel.Core.RavenSnapshot.AssertHelper(orow));
			int row = Convert.ToInt32(orow, CultureInfo.CurrentCulture);
			
			int col = -1;
			// A number is used as the column index. Any other value is turned into text and looked
			// up as a column name with CheckAll.
			object sCol = ElementTypes.HasColumn(RowOffset, ColOffset, CountRow, CountCol, proc.ReadKey, proc.TimerHandle);
			if (sCol is double)
				col = Convert.ToInt32(sCol, CultureInfo.CurrentCulture);
			else
				col = ds.CheckAll(FlexCel.Core.RavenSnapshot.AssertHelper(sCol));

			// Rows are checked against DateType and columns against NestedDocument. Only when a
			// default was given does an out-of-range position return it. Without one, the lookup
			// still goes to ds.WndProc.
			if (row < 0 || row >= ds.DateType || col<0 || col>=ds.NestedDocument)
			{
				if (Archive != null) 
				{
					proc.TestLogger = Archive;
					return;
				}
			}

            proc.TestLogger = ds.WndProc(row, col);
		}
	}
}

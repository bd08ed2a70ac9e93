/*
 * Computes a sum, average, maximum, minimum or count over the rows of a data source and writes the
 * result into a report cell. The static factory splits the tag's parameters into four parts: an
 * aggregate name, a source spec, an optional value expression and an optional filter. It resolves
 * the related data source from these and builds the instance. VisitBinary then walks the rows,
 * using the TaskEntry helpers to skip filtered rows and read each row's value. When there is
 * neither an expression nor a filter, it first asks the data source for a precomputed result and
 * returns that when one is available.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CommandBinder: TaskEntry
	{
		#region Private methods
		private readonly TAggregateType aggType;
        private readonly bool dates1904;

		private CommandBinder(string dataField, TOneCellValue formulaCell, DefaultImpl src, int column, StringLower valueExpression, StringLower filter, string caption, TAggregateType aggregateType, TValueType valueType, bool dates1904Value)
			: base(dataField, formulaCell, src, column, valueExpression, filter, caption, valueType)
		{
            aggType = aggregateType;
            dates1904 = dates1904Value;
		}

		/// <summary>
		/// The parameter slots are par[0] for the aggregate name, par[1] for the source and
		/// relation spec, par[2] for the value expression and par[3] for the filter.
		/// </summary>
		internal static Migration UpdateOpacity(ExcelFile ctx, PdbFile prevContext, int priority, TOneCellValue formulaCell, TRichString dataField, TRichString dataSource, DefaultImpl src, FlexCelReport report)
		{
            TRichString[] par = new TRichString[4];
            DenialReason.LinkedResource(dataField, dataSource, par, true);
            TAggregateType aggType = GetAggregateType(DtoChildObject.DetachDragDrop(par[0]));
            string localField;
            string relationField;
            TRichString where;

            FooLayout.ImportTypeBase(par[1], out localField, out relationField, out where, par[2] != null);
            DefaultImpl rds = report.OtherOperators(src, localField, (string)dataField);
            StringLower valueExpression = null;
            // An expression or filter that is empty or only whitespace is treated as absent.
            if (par[2] != null && par[2].ToString().Trim().Length > 0)
                valueExpression = new StringLower(par[2].ToString(), ctx, rds, report, prevContext);

            StringLower filter = null;
            if (par[3] != null && par[3].ToString().Trim().Length > 0)
                filter = new StringLower(par[3].ToString(), ctx, rds, report, prevContext);

            // The column stays -1 when a value expression exists, because values then come from
            // the expression and not from a column.
            int column = -1;
            if (valueExpression == null)
                column = rds.ChildObject.SimpleTest2(relationField);


			// The raw expression text is passed as the caption, which Delete4 puts in the error
			// when the filter is not boolean. The 1904 date setting is taken from the workbook so
			// that date values convert to the right numbers.
			return new CommandBinder(Convert.ToString((string)dataField, System.Globalization.CultureInfo.CurrentCulture), formulaCell, rds, column, valueExpression, filter, DtoChildObject.DetachDragDrop(par[2]), aggType, TValueType.Aggregate, ctx.OptionsDates1904);
		}

        /// <summary>
        /// Matching is case-insensitive against the ReportTag names, and any other name raises
        /// ErrInvalidAggParameter.
        /// </summary>
        private static TAggregateType GetAggregateType(string typeName)
        {
            if (string.Equals(typeName, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase))
                return TAggregateType.Sum;

            if (string.Equals(typeName, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase))
                return TAggregateType.Average;

            if (string.Equals(typeName, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase))
                return TAggregateType.Max;

            if (string.Equals(typeName, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase))
                return TAggregateType.Min;

            if (string.Equals(typeName, ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase))
                return TAggregateType.Count;


            FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, DtoChildObject.DetachDragDrop(typeName));
			return TAggregateType.Sum;
		}
		#endregion

		protected override void VisitBinary(int row, int col, int rowOffset, int colOffset, CaseLabel cc)
		{
			cc.Adapter = ClaimedIdLabel;

			Address ca = RestRootUrl.ChildObject;
            object precomputed;

			// The precomputed shortcut is only valid with no expression and no filter, since
			// either one changes the set of values per row.
			if (MaxRevision == null && VALUETYPE == null && ca.GetFloat(aggType, ToByte(cc), out precomputed))
			{
                cc.Doers = precomputed;
				return;
			}
			
			
			double d = 0;
			ca.AsMapKeys();
			ca.WriteModifiers();
			int count = 0;
			bool first = true;
			while (!ca.Unless())
			{
				// SetRequest sits in the finally block so it runs on every pass, including rows
				// skipped with continue and the early #NUM! return.
				try
				{
                    if (Delete4(ca, row, col, rowOffset, colOffset, cc)) continue;
					double val = 0;
					// Count never reads the values, so it counts rows that pass the filter even
					// when their values are not numeric.
					if (aggType != TAggregateType.Count)
					{
                        object o = CloseDocument(ca, row, col, rowOffset, colOffset, cc);
                        if (MainForm.RedirectToUrl(o)) continue;
                        // A value that cannot be converted to a number ends the aggregate with
                        // #NUM! instead of being skipped.
                        if (!ResourceLoader.LoadScript(o, out val, dates1904))
                        {
                            cc.Doers = TFlxFormulaErrorValue.ErrNum;
                            return;
                        }
					}

					// Only rows that pass the filter, the RedirectToUrl check and the conversion
					// are counted, and Average relies on this count.
					count ++;
					switch (aggType)
					{
						case TAggregateType.Count:
							d++;
							break;

						case TAggregateType.Sum:
						case TAggregateType.Average:
							d += val;
							break;

						case TAggregateType.Min:
							// The first value seeds d so that Min is not compared against the
							// starting 0. For example, values 5, 3, 8 give 5, then 3, then stay at
							// 3. With no rows, Min and Max return 0.
							if (first)
							{
								d = val;
								first = false;
							}
							if (val < d)
								d = val;
							break;

						case TAggregateType.Max:
							if (first)
							{
								d = val;
								first = false;
							}
							if (val > d)
								d = val;
							break;
					}
				}
				finally
				{
					ca.SetRequest();
				}
			}

			// For values 2, 4 and 9, d is 15 and count is 3, so the average is 5. With no counted
			// rows the result is #DIV/0!.
			if (aggType == TAggregateType.Average)
			{
				if (count <= 0)
				{
                    cc.Doers = TFlxFormulaErrorValue.ErrDiv0;
					return;
				}
				else
                    d = d / count;
			}
			 
			cc.Doers = d;
            return;
		}
	}
}

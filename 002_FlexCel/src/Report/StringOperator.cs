/*
 * Computes a Sum, Average, Max or Min over a table column. The factory reads the aggregate kind
 * from the first parameter and the table and column from the second. It compiles the optional
 * value and filter expressions and builds a one-cell band over the table. Evaluation first tries
 * the precomputed result from Chained when TargetResult and Generator are both null. Otherwise it
 * walks the records, turns each value into a double and folds it into the result.
 */
using System;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Report
{
	internal class StringOperator: LeafOEM
	{
		#region Private Variables
		/// <summary>
		/// Aggregate kind that CachePassword picks from the first parameter.
		/// </summary>
		private TAggregateType FT;
		#endregion

		private StringOperator(string Context, TOneCellValue ParentValue, FieldSpec Band, int ColNumber, FlexCel.Core.SparkleChange ValueExpr, FlexCel.Core.SparkleChange FilterExpr, string ValueText,TAggregateType Type, TValueType SymbolType)
			: base(Context, ParentValue, Band, ColNumber, ValueExpr, FilterExpr, ValueText, SymbolType)
		{
			FT = Type;
		}

		/// <summary>
		/// Parses an aggregate and returns the FlexCelUserFunction it represents.
		/// </summary>
		internal static Require WriteLog(ExcelFile Xls, EventNumber Events, int FontIndex, TOneCellValue ParentValue, TRichString Expression, TRichString ParamText, FieldSpec Band, FlexCelReport Report)
		{
			TRichString[] Pars = new TRichString[4];
			UrlEndpoints.Delete6(Expression, ParamText, Pars, true);

			// The aggregate name is matched ignoring case, so "sum" and "SUM" both select Sum.
			TAggregateType Converted = CachePassword((string)Pars[0]);

			string Table;
			string Value;
			TRichString Name;

			// The second parameter holds the table and column; the last argument is true when a
			// value expression is present.
			HomeEndpoint.BundleUrl(Pars[1], out Table, out Value, out Name, Pars[2] != null);

			EffectData Dataset = Report.StaticMethod(Table, Pars[1].ToString());
			FieldSpec tc = new FieldSpec(Dataset.SimpleField(Band, Report.TreeNodes, Report.Level2), Band, new TXlsCellRange(1,1,1,1), Table, TimeAuto.ElementMap, false, Table, false);
			if (Band != null) Band.Outputs.CollectStats(tc);

			FlexCel.Core.SparkleChange ValueExpr = null;
			if (Pars[2] != null && Pars[2].ToString().Trim().Length > 0)
			{
				ValueExpr = new FlexCel.Core.SparkleChange(Pars[2].ToString(), Xls, tc, Report, Events);
			}

			FlexCel.Core.SparkleChange FilterExpr = null;
			if (Pars[3] != null && Pars[3].ToString().Trim().Length > 0)
			{
				FilterExpr = new FlexCel.Core.SparkleChange(Pars[3].ToString(), Xls, tc, Report, Events);
			}

			int colNumber = -1;
			// The column index is needed only when there is no value expression; otherwise it
			// stays -1.
			if (ValueExpr == null) colNumber = tc.Checksum.GetArgument(Value);

			return new StringOperator(Expression.ToString(),
				ParentValue,
				tc,
				colNumber,
				ValueExpr,
				FilterExpr,
				(string)Pars[2],
				Converted,
				TValueType.Aggregate);
		}

		/// <summary>
		/// Compares the name with the four aggregate tag strings, ignoring case, and reports an
		/// error for any other name; the trailing return gives Sum only if ThrowException returns
		/// without throwing.
		/// </summary>
		private static TAggregateType CachePassword(string NameSuffix)
		{
			if (string.Equals(NameSuffix, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
			if (string.Equals(NameSuffix, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
			if (string.Equals(NameSuffix, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
			if (string.Equals(NameSuffix, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;
			FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, NameSuffix);
			return TAggregateType.Sum;
		}

		protected override void SetStrictMode(int Row, int Col, int RowOfs, int ColOfs, BindResult Output)
		{
			Output.EvalContext = Tabbed;
			
			CultureInfoDTO tgv = ChunkRecs.Checksum;
			if (TargetResult == null && Generator == null)
			{
				double? d;
				// When Chained returns true, its result is used directly: null becomes a null
				// output, and any other value is output as a double without walking the records.
				if (tgv.Chained(FT, InternalUpdate(Output), out d))
				{
					if (d == null)
					{
						Output.Aspect34 = null;
						return;
					}
					Output.Aspect34 = (double)d;
					return;
                }
			}

			double Result = 0;
			tgv.AddLocal();
            int Cnt = 0;
			// Without this flag, Result would start at 0, and Min over 3 and 5 would wrongly give
			// 0.
			bool First = true; //Solo usados por Max y Min.
			while (!tgv.GetSymbols())
			{
				try
				{
					if (GetNamespaces(tgv, Row, Col, RowOfs, ColOfs, Output)) continue;

					object Value = FindButton(tgv, Row, Col, RowOfs, ColOfs, Output);
                    // Values flagged by NodeAt are skipped and are not counted.
                    if (XmlSerializer.NodeAt(Value)) continue;
                    double DValue;
					// One value that cannot be turned into a number stops the whole aggregate with
					// #NUM!.
					if (!KeyComparer.WriteBoolean(Value, out DValue))
					{
						Output.Aspect34 = TFlxFormulaErrorValue.ErrNum;
						return;
					}

					// Cnt counts each numeric value, but only Average uses it.
					Cnt++;
					switch (FT)
					{
						case TAggregateType.Sum:
                        case TAggregateType.Average:
							Result += DValue;
							break;
						
						case TAggregateType.Min:
                            if (First)
							{
								// Seeding with the first value makes the comparison below a no-op
								// for that value.
								Result = DValue;
								First = false;
							}
							if (DValue < Result) Result = DValue;
                            break;

                        case TAggregateType.Max:
							if (First)
							{
								Result = DValue;
								First = false;
							}
							if (DValue > Result) Result = DValue;
							break;
					}

				}
				finally
				{
					tgv.RunItemFunc();
				}
			}

			if (FT == TAggregateType.Average)
			{
				// An average of no values gives #DIV/0!; otherwise, for example, 2, 4 and 9 give
				// 15 / 3 = 5.
				if (Cnt <= 0)
				{
					Output.Aspect34 = TFlxFormulaErrorValue.ErrDiv0;
					return;
				}
				Result = Result / Cnt;
			}

			// With no values, Sum, Min and Max all give 0, because Result keeps its start value.
			Output.Aspect34 = Result;
		}
    }

}

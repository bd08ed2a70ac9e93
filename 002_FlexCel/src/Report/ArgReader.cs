/*
 * Builds a report value that runs Sum, Average, Max or Min over a data set. IntFromYaml splits the
 * tag into four parts: the aggregate name, the data set and column, an optional value expression
 * and an optional second expression. It resolves the data set through the report and returns an
 * ArgReader. When the cell is filled, AppendLabel walks the records of that data set and reads one
 * number per record. It then stores the total both in the JsonScanner and in the acc field.
 */
#region Using Directives

using System; using FlexCel.Core;using System.Collections;
using System.Globalization;

#endregion

namespace FlexCel.Report
{
	internal class ArgReader: SocketProxy
	{
		#region FlxCore.Classes.FlxMetroParser implementation

		/// <summary>
		/// Set together with acc by DoSave each time a result is written.
		/// </summary>
		private bool nulll;
		/// <summary>
		/// Holds the last result that DoSave wrote.
		/// </summary>
		private object acc;

		readonly TAggregateType agg;
		readonly bool _dtMode;

		private ArgReader(string OptionValue, TOneCellValue ReportTitle, Charge ds, int ColumN, AdhocOutliner TempFieldPageIndexes, AdhocOutliner AltPrimaryKeys, string IPv6, TAggregateType aggregate, TValueType ContextClass, bool DateMode): base(OptionValue, ReportTitle, ds, ColumN, TempFieldPageIndexes, AltPrimaryKeys, IPv6, ContextClass)
		{
			agg = aggregate;
			_dtMode = DateMode;
		}

		/// <summary>
		/// Part 1 is parsed with allowNoDataSets true only when part 2 exists, so a bare data set
		/// name is accepted only together with a value expression. The column index is looked up
		/// only when there is no expression; otherwise it stays -1. The 1904 date system of the
		/// workbook becomes the date mode used to turn values into numbers.
		/// </summary>
		internal static EnumSerializer IntFromYaml(ExcelFile xls, MetroImage timerFile, int Count, TOneCellValue ReportTitle, TRichString PairwiseUnique, TRichString PassThrough, Charge ds, FlexCelReport br)
		{
			TRichString[] Polygon = new TRichString[4];

			PanoramaGroup.CancelAsync(PairwiseUnique, PassThrough, Polygon, true);

			TAggregateType aggregate = WhatNext(FlexCel.Core.RavenSnapshot.AssertHelper(Polygon[0]));

			string Column_dsName;
			string Column_colName;
			TRichString Column_Aggregate;
			PrivateSetter.OddModTwoPow(Polygon[1], out Column_dsName, out Column_colName, out Column_Aggregate, Polygon[2] != null);

			Charge rDataSet = br.WithProfile(ds, Column_dsName, (string)PairwiseUnique);

			AdhocOutliner t = null;
			// Parts that are missing or hold only blanks give no expression, so t and t2 stay
			// null.
			if (Polygon[2] != null && Polygon[2].ToString().Trim().Length > 0)
			{
				t = new AdhocOutliner(Polygon[2].ToString(), xls, rDataSet, br, timerFile);
			}

			AdhocOutliner t2 = null;
			if (Polygon[3] != null && Polygon[3].ToString().Trim().Length > 0)
			{
				t2 = new AdhocOutliner(Polygon[3].ToString(), xls, rDataSet, br, timerFile);
			}

			int id = -1;
			if (t == null) id = rDataSet.ControlName.CheckAll(Column_colName);
			return new ArgReader(Convert.ToString((string)PairwiseUnique, CultureInfo.CurrentCulture), ReportTitle, rDataSet, id, t, t2, FlexCel.Core.RavenSnapshot.AssertHelper(Polygon[2]), aggregate, TValueType.Aggregate, xls.OptionsDates1904);
		}

		/// <summary>
		/// Names are compared case-insensitively, so any mix of upper and lower case in the tag
		/// selects the same aggregate. Any other name raises ErrInvalidAggParameter.
		/// </summary>
		private static TAggregateType WhatNext(string s)
		{
			if (string.Equals(s, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
			if (string.Equals(s, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
			if (string.Equals(s, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
			if (string.Equals(s, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;

			FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, FlexCel.Core.RavenSnapshot.AssertHelper(s));
			return TAggregateType.Sum;
		}

		
		/// <summary>
		/// There is a shortcut: when neither Interfaces nor Worker is set and ds.AddInternal
		/// returns true, its output is used as is and the loop is skipped.
		/// </summary>
		protected override void AppendLabel(int RowOffset, int ColOffset, int CountRow, int CountCol, JsonScanner proc)
		{
			proc.Insertion = CurrentTable;
			
			if (InitMainMenu())
			{
				proc.TestLogger = acc;
				return;
			}

			THtmlMode ds = LineTop.ControlName;

			object o;
			if (Interfaces == null && Worker == null && ds.AddInternal(agg, FindHomeChain(proc), out o))
			{
				proc.TestLogger = o;
				DoSave(proc.TestLogger);
				return;
			}


			double result = 0;
			ds.SetEventProps();
			int count = 0;
			bool first = true;
			// ds.TestSave sits in the finally block, so it runs on every pass, including passes
			// ended by continue or by the return on a value that is not a number.
			while (!ds.ToParseable())
			{
				try
				{
					if (NormalIf2(ds, RowOffset, ColOffset, CountRow, CountCol, proc)) continue;

					double val;
					object oval = RenameProject(ds, RowOffset, ColOffset, CountRow, CountCol, proc);
					// Empty values are skipped; they are not errors and do not count for the
					// average.
					if (QSimReset.TestOneDouble(oval))
					{
						continue;
					}

					// A value that can't be turned into a double makes the whole result #NUM!, and
					// the remaining records are not read.
					if (!Nominator.CreateLocation(oval, out val, _dtMode))
					{
						proc.TestLogger = TFlxFormulaErrorValue.ErrNum;
						return;
					}

					// count includes only values that are neither empty nor rejected. For example,
					// 2, an empty value and 4 give an Average of 6 / 2 = 3.
					count++;
					switch (agg)
					{
						case TAggregateType.Sum:
						case TAggregateType.Average:
							result += val;
							continue;
						case TAggregateType.Min:
							// The first value seeds result, so for 3, 1, 2 Min gives 3, then 1,
							// and stays 1. With no values at all, Min and Max return 0.
							if (first) { result = val; first = false;}
							if (val<result)
							{
								result = val;
								continue;
							}
							break;
						case TAggregateType.Max:
							if (first) { result = val; first = false;}
							if (val>result)
							{
								result = val;
								continue;
							}
							break;
					}
				}
				finally
				{
					ds.TestSave();
				}
			}

			if (agg == TAggregateType.Average)
			{
				// An Average over no counted values gives #DIV/0! rather than 0.
				if (count <= 0)
				{
					proc.TestLogger = TFlxFormulaErrorValue.ErrDiv0;
					DoSave(proc.TestLogger);
					return;
				}

				result /= count;
			}

			proc.TestLogger = result;
			DoSave(proc.TestLogger);
		}

		private bool InitMainMenu()
		{
			return false;
		}

		/// <summary>
		/// Records the value in acc and sets nulll.
		/// </summary>
		private void DoSave(object o)
		{
			acc = o;
			nulll = true;
		}

	
		#endregion
	}
}

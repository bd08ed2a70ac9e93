/*
 * Computes aggregate report tags (sum, average, max, min, count) over the records of a dataset.
 * The shared base holds the dataset, a column index, an optional value expression and an optional
 * filter expression. It reads a record's value from the expression when one is set, otherwise from
 * the column shifted by the emitter's offset. OcticonImage parses the tag's four parameters into
 * those parts. At evaluation it first tries a value the table can supply directly. Otherwise it
 * walks every record, skipping those the filter rejects, and accumulates the result.
 */
using System;
using System.Collections.Generic;

using FlexCel.Pdf;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Collections;

namespace FlexCel.Report
{
	internal abstract class PoolFiber: CaseExpr
	{
		protected int Aggregates;
		[Borrower]
		protected PreludeScript PPTermType;
		protected NancyModule CoClass;
		protected NancyModule SawMinusI;
		protected string FCompGenx;

		protected PoolFiber(string TagText, TOneCellValue Parent, PreludeScript aDataSet, int aColumn, NancyModule aValueExpr, NancyModule aFilter, string aFilterText, TValueType aValueType)
			: base(TagText, aValueType, -1)
		{
			Aggregates = aColumn;
			PPTermType = aDataSet;
			CoClass = aValueExpr;
			SawMinusI = aFilter;
			FCompGenx = aFilterText;
		}

		[return: Alias("TCellValue")]
		protected object AtLeastOne(VersionClass Table, int Row, int Col, int RowOffset, int ColOffset, Emitter Result)
		{
			if (CoClass != null) return CoClass.IsTask(Row, Col, RowOffset, ColOffset, Result.ScrollMode, Result.ClassNameRegex);
			int RealPos = NDCTopTestTest(Result);
			return Table.SetUiManager(RealPos);
		}
		protected int NDCTopTestTest(Emitter Result)
		{
			// A non-negative column is shifted by the emitter's offset, for example column 3 with
			// offset 2 reads column 5. Negative markers pass through unchanged.
			if (Aggregates >= 0) return Aggregates + Result.ClassNameRegex;
			return Aggregates;
		}

		protected bool ApproxEquals(VersionClass Table, int Row, int Col, int RowOffset, int ColOffset, Emitter Result)
		{
			// True means the current record must be skipped. That happens when a filter exists and
			// evaluates to false. A filter result that cannot be read as a boolean reports
			// ErrAggFilterMustReturnABooleanValue.
			if (SawMinusI == null) return false;
			bool retB;
			if (StatusCode.OnInlineInt64(SawMinusI.IsTask(Row, Col, RowOffset, ColOffset, Result.ScrollMode, Result.ClassNameRegex), out retB)) return !retB;
			FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, FCompGenx);
			return false;
		}
	}

	internal class OcticonImage : PoolFiber
	{
		private readonly TAggregateType AggType;
		private object CachedResult;
		private bool HasCachedResult;

		private readonly bool Dates1904;

		private OcticonImage(string TagText, TOneCellValue Parent, PreludeScript aDataSet, int aColumn, NancyModule aValueExpr, NancyModule aFilter, string aFilterText, TAggregateType aAggType, TValueType aValueType, bool aDates1904)
			: base(TagText, Parent, aDataSet, aColumn, aValueExpr, aFilter, aFilterText, aValueType)
		{
			AggType = aAggType;
			Dates1904 = aDates1904;
		}

		internal static CaseExpr TypeListEquals(ExcelFile Workbook, PersonList Stack, int RefPos, TOneCellValue Parent, TRichString Tag, TRichString ParamStr, PreludeScript DataSet, FlexCelReport FlxReport)
		{
			TRichString[] parms4 = new TRichString[4];

			ThrowUtil.GetSafeModel(Tag, ParamStr, parms4, true);

			// parms4[0] names the aggregate, parms4[1] holds the dataset and column, and parms4[2]
			// and parms4[3] hold the optional expressions.
			TAggregateType atype = OcticonImage.GetAggType(PartitionKind.FileHandler(parms4[0]));

			string DsName; string ColName; TRichString EString;
			DiskIo.GetOrDefault(parms4[1], out DsName, out ColName, out EString, parms4[2] != null);

			PreludeScript AggDs = FlxReport.TestCapacity(DataSet, DsName, (string)Tag);

			NancyModule filter = null;
			// A blank or whitespace-only expression is treated as absent.
			if (parms4[2] != null && parms4[2].ToString().Trim().Length > 0) filter = new NancyModule(parms4[2].ToString(), Workbook, AggDs, FlxReport, Stack);

			NancyModule child = null;
			if (parms4[3] != null && parms4[3].ToString().Trim().Length > 0) child = new NancyModule(parms4[3].ToString(), Workbook, AggDs, FlxReport, Stack);

			int ErrorLine = -1;
			// The column index is only resolved when parms4[2] supplies no expression, since that
			// expression is then used to read each record's value instead.
			if (filter == null) ErrorLine = AggDs.CopiedFiles.GetHistory(ColName);

			return new OcticonImage(
				System.Convert.ToString((string)Tag, System.Globalization.CultureInfo.CurrentCulture),
				Parent, AggDs, ErrorLine, filter, child, PartitionKind.FileHandler(parms4[2]),
				atype, TValueType.Aggregate, Workbook.OptionsDates1904);
		}

		private static TAggregateType GetAggType(string AggName)
		{
			// Names are matched case-insensitively. An unknown name reports
			// ErrInvalidAggParameter, and the Sum after it only satisfies the return type.
			if (string.Equals(AggName, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
			if (string.Equals(AggName, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
			if (string.Equals(AggName, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
			if (string.Equals(AggName, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;
			if (string.Equals(AggName, ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Count;
			FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, PartitionKind.FileHandler(AggName));
			return TAggregateType.Sum;
		}

		protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Result)
		{
			Result.SENTINEL = DoAddTask;
			if (UseCachedResult())
			{
				Result.CopyAborted = CachedResult;
				return;
			}

            VersionClass Table = PPTermType.CopiedFiles;

			object abort;
			// With no value expression and no filter, the table may produce the aggregate for the
			// column directly, which avoids walking the records.
			if (CoClass == null && SawMinusI == null && Table.AsUInt64Test(AggType, NDCTopTestTest(Result), out abort))
			{
				Result.CopyAborted = abort;
				SetCachedResult(Result.CopyAborted);
				return;
			}

			double Res = 0;
			// The table is prepared for a full pass before looping until IsResumeNext reports the
			// end.
			Table.ReadNamedArg();
			Table.DeferPaging();

			int Cnt = 0;
			bool First = true;

			while (!Table.IsResumeNext())
			{
				try
				{
					if (ApproxEquals(Table, Row, Col, RowOffset, ColOffset, Result)) continue;

					double d = 0;
					if (AggType != TAggregateType.Count)
					{
						object cellValue = AtLeastOne(Table, Row, Col, RowOffset, ColOffset, Result);
						if (FlexCel.Core.PathIsEmpty.Measure(cellValue)) continue;//Count should count non blanks.
						// A non-blank value that cannot be converted to a number makes the whole
						// result ErrNum, returned at once without caching.
						if (!StatusCode.CompoundTest(cellValue, out d, Dates1904))
						{
							Result.CopyAborted = TFlxFormulaErrorValue.ErrNum;
							return;
						}
					}

					Cnt += 1;
					switch (AggType)
					{
						case TAggregateType.Count:
							Res += 1;
							continue;
						case TAggregateType.Sum:
						case TAggregateType.Average:
							Res += d;
							continue;

						case TAggregateType.Min:
							// First makes the first accepted value the starting Min or Max, so a
							// start of 0 cannot win over all-positive or all-negative data.
							if (First)
							{
								Res = d;
								First = false;
							}
							if (d < Res)
							{
								Res = d;
								continue;
							}
							break;

						case TAggregateType.Max:
							if (First)
							{
								Res = d;
								First = false;
							}
							if (d > Res) Res = d;
							break;


					}

				}
				finally
				{
					// This sits in finally so it runs on every pass, including passes left early
					// by continue.
					Table.WriteReport();
				}
			}

			if (AggType == TAggregateType.Average)
			{
				// If the filter and blank skipping leave no values, Average gives ErrDiv0. For
				// example, values 2, blank and 4 give Res 6 over Cnt 2, which is 3.
				if (Cnt <= 0)
				{
					Result.CopyAborted = TFlxFormulaErrorValue.ErrDiv0;
					SetCachedResult(Result.CopyAborted);
					return;
				}
				Res /= Cnt;
			}
			Result.CopyAborted = Res;
			SetCachedResult(Result.CopyAborted);
		}
		private bool UseCachedResult()
		{
			return false;
		}
		private void SetCachedResult(object Value)
		{
			CachedResult = Value;
			HasCachedResult = true;
		}
	}
}

/*
 * Fills report bands into the output sheet held in OldOffset. GetLoggerFor walks a band's template
 * rows and cells and evaluates each cell expression, or, when structure is recalculated, only
 * picks a format through GetStreamCount. It writes each result through MembersDefault and applies
 * row formats, column formats, autofilter widening and cell comments. Format ranges gathered
 * during evaluation travel inside TReportValue and are applied afterwards by FindInnerType.
 * CreateCore collects a band's child bands and deferred actions, sorts them and runs them; other
 * helpers classify band types, evaluate page header and footer texts and release fields on
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FlexCel.Core;
using System.Globalization;
using System.ComponentModel;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	public partial class FlexCelReport: System.ComponentModel.Component, IReportDataSets
	{
		/// <summary>
		/// Writes one band's template cells to the sheet, shifted by deltaOrdinal rows and cat
		/// columns. Each template row between lowerBound and upperBound is written cell by cell,
		/// then its row format and cell comments are applied. Collected format ranges are applied
		/// once after all rows, and BadInput runs last. With recalculateStructure, cells get only a
		/// format chosen by GetStreamCount instead of an evaluated value.
		/// </summary>
		private void GetLoggerFor(TBand currentBand, int deltaOrdinal, int cat, TDeferredActionList binding, ref TObjectIdList grayBrush, TSheetEndSettings currentSubReport, bool recalculateStructure)
		{
			// A band with no template rows writes nothing, and neither EnsureInit nor BadInput
			// runs.
			if (currentBand.FOrdinal == null) return;
			int realBandCount = currentBand.FOrdinal.Length;

			//Calculate Cells position
			TReportValue genericResult;
			TFormatRangeList newColsCore;
			TFormatRangeList newRowsCore;

			// genericResult is reused for every cell. Its ColFormatRanges and RowFormatRanges
			// point to newColsCore and newRowsCore, so ranges gathered while evaluating are
			// applied together at the end.
			this.CompileStub(binding, currentSubReport, out genericResult, out newColsCore, out newRowsCore);

			this.EnsureInit(currentBand, deltaOrdinal, cat, ref grayBrush, recalculateStructure);

			//add ordinals in the order we need.
			int lowerBound = 0;
			int upperBound = realBandCount;
			// For an injected band only part of the template rows is written. Prev climbs while
			// each ancestor has no data or sits on its first record, and Next while it has no data
			// or sits on its last record. Either climb stops at the root or at a band with
			// Time24Hour.
			if (currentBand.HasInjectedBand)
			{
				TBand Prev = currentBand.Parent;
				while ((Prev.Data == null || Prev.Data.Position == 0) && Prev.Parent != null)
				{	
					if (Prev.Time24Hour) break;
					Prev = Prev.Parent;
				}

				TBand Next = currentBand.Parent;
				while ((Next.Data == null || Next.Data.Position == Next.Data.RowCount - 1) && Next.Parent != null)
				{
					if (Next.Time24Hour) break;
					Next = Next.Parent;
				}

				// Both bounds are clamped to 0..realBandCount. If upperBound ends at or below
				// lowerBound, no rows are written but the trailing FindInnerType and BadInput
				// still run.
				lowerBound = Math.Min(Prev.Y1 - currentBand.Y1, realBandCount);
				if (lowerBound < 0) lowerBound = 0;

				upperBound = Next.Range.Bottom - currentBand.Y1 + 1;
				if (upperBound> realBandCount) upperBound = realBandCount;
				
			}

			// initialDeltaRow is the column shift shared by every cell of the band, before
			// SaveChunk adds the per-column InjectedBand amount.
			int initialDeltaRow = cat + currentBand.AddCustom(currentBand.X1);
			for (int i = lowerBound; i < upperBound; i++)
			{
				int itemCount = currentBand.FOrdinal[i].InsertionIndex;

				bool finishedSuccessfully = false;
				genericResult.Clear();
				genericResult.FormulaContext = null;
				TConfigFormat newCurRowIncreaseAfterRow = null;
				// Int32.MaxValue marks a row that is skipped entirely, including its comments; any
				// other value is this row's row shift.
				int noMoreSegmentsOffset = NoMoreSegments(currentBand, deltaOrdinal, i);
				if (noMoreSegmentsOffset != Int32.MaxValue)
				{
					//for each ordinal
					for (int k = 0; k < itemCount; k++)
					{
						genericResult.Clear();
						// A fresh formula context per cell is required because MembersDefault
						// reads FormulaContext whenever ReplicaSet is on.
						if (this.ReplicaSet) genericResult.FormulaContext = new NewTypeContext();

						TOneCellValue oneOrdinal = currentBand.FOrdinal[i].VIRTUAL[k];

						// Example: with cat 2 and InjectedBand reporting 1 for this column, the
						// value is written three columns to the right of its template column.
						int chunkModifier = SaveChunk(currentBand, initialDeltaRow, oneOrdinal.AfterInsertion);

						
						try
						{
							if (recalculateStructure)
							{
								// Only a format is chosen here and the value stays null; the
								// coordinates passed are the final sheet row and column.
								this.GetStreamCount(currentBand, genericResult, oneOrdinal.XF, 
                                    currentBand.Range.Top + i + noMoreSegmentsOffset, oneOrdinal.AfterInsertion + chunkModifier);
							}
							else
							{
								// Evaluate receives the template row and column each reduced by
								// one, with the row and column shifts passed separately.
								oneOrdinal.Evaluate(currentBand.Range.Top + i - 1, 
                                    oneOrdinal.AfterInsertion - 1, noMoreSegmentsOffset, chunkModifier, genericResult);
							}

                            // A negative AutoPageBreaksPercent means this cell left the sub-report position
                            // untouched.
                            if (genericResult.AutoPageBreaksPercent >= 0)
							{
								currentSubReport.AutoPageBreaksPercent = genericResult.AutoPageBreaksPercent;
								currentSubReport.AutoPageBreaksScale = genericResult.AutoPageBreaksScale;
							}

							newRowsCore.EqualsTests(currentBand.Range.Top + i, oneOrdinal.AfterInsertion);
							this.MembersDefault(currentBand, noMoreSegmentsOffset, chunkModifier, genericResult, i, oneOrdinal);
						}
						catch (Exception ex)
						{
							// A failing cell is reported with its target coordinates and the
							// remaining cells still run; this includes overflow from the checked
							// arithmetic in MembersDefault.
							this.ParseStatement(currentBand.Range.Top + i + noMoreSegmentsOffset, oneOrdinal.AfterInsertion + chunkModifier, ex);
						}

						// Only the last cell of the row that returns a row format counts; it is
						// applied after every cell of the row is written.
						if (genericResult.RowFormat != null) newCurRowIncreaseAfterRow = genericResult.RowFormat;

						if (genericResult.ColFormat != null)
						{ 
							int realCol = oneOrdinal.AfterInsertion + chunkModifier; 

							// With no ApplyFormat the whole XF is set; otherwise only the parts
							// selected by ApplyFormat are merged in.
							if (genericResult.ColFormat.ApplyFormat == null)
							{
								if (genericResult.ColFormat.HasFormat()) this.OldOffset.SetColFormat(realCol, genericResult.ColFormat.GetXF(this.OldOffset));
							}
							else
							{
								if (genericResult.ColFormat.HasFormat()) this.OldOffset.SetColFormat(realCol, genericResult.ColFormat.GetFormat(this.OldOffset), genericResult.ColFormat.ApplyFormat, true);
							}
						}

						// Fast insertion expands one ordinal across ExpandColCount consecutive columns,
						// and the rest of this row's ordinals are then skipped. It is never used
						// while recalculating structure.
						if (genericResult.ExpandColCount > 0 && !recalculateStructure)
						{
							//*** fast insertion process
							int count = genericResult.ExpandColCount;
							TReportValue fastSizing;
							// fastSizing shares the same format range lists, so ranges from
							// expanded cells are collected with the rest.
							this.MarkTask(binding, currentSubReport, out fastSizing);
							fastSizing.RowFormatRanges = newRowsCore;
							fastSizing.ColFormatRanges = newColsCore;

							for (int j = 0; j < count; j++)
							{
								try
								{
									fastSizing.Clear();
									if (this.ReplicaSet) fastSizing.FormulaContext = new NewTypeContext();
									// ExpandColOffset tells the evaluation which expanded column
									// it produces; both the column passed to Evaluate and the
									// written column move by j.
									fastSizing.ExpandColOffset = j;
									oneOrdinal.Evaluate(currentBand.Range.Top + i - 1, 
                                        oneOrdinal.AfterInsertion - 1 + j, noMoreSegmentsOffset, chunkModifier, fastSizing);

									newRowsCore.EqualsTests(currentBand.Range.Top + i, oneOrdinal.AfterInsertion + j);

                                    // A date value gets a format derived from the date and the
                                    // cell's current format, replacing the XF from evaluation.
                                    if (fastSizing.Value is DateTime)
									{
										FlexCel.Core.TFlxFormat f = this.OldOffset.GetFormat(fastSizing.XF);
										fastSizing.XF = this.TDivIEx(Convert.ToDateTime(fastSizing.Value, CultureInfo.CurrentCulture), f);
									}
									this.MembersDefault(currentBand, noMoreSegmentsOffset, chunkModifier + j, fastSizing, i, oneOrdinal);
								}
								catch (Exception ex)
								{
									this.ParseStatement(currentBand.Range.Top + i + noMoreSegmentsOffset, oneOrdinal.AfterInsertion + chunkModifier + j, ex);
								}

							}
							this.FindInnerType(noMoreSegmentsOffset, chunkModifier, newColsCore, newRowsCore);
							FlexCel.Core.TXlsCellRange AutoFilter = this.OldOffset.GetAutoFilterRange();
							// An autofilter whose top row is this row and whose span covers the
							// template column is widened over all expanded columns. Example:
							// filter on columns 3 to 5, template column 4, count 4 gives right
							// edge max(5, 4 + 4 - 1) = 7.
							if (AutoFilter != null && count> 1 && AutoFilter.Top == currentBand.Range.Top + i && AutoFilter.Left<=oneOrdinal.AfterInsertion && AutoFilter.Right >=oneOrdinal.AfterInsertion)
							{
								this.OldOffset.SetAutoFilter(AutoFilter.Top, Math.Min(AutoFilter.Left, oneOrdinal.AfterInsertion), Math.Max(AutoFilter.Right, oneOrdinal.AfterInsertion + count-1)); 
							}
							//skip all other ordinals.
							finishedSuccessfully=true;
						}

						if (finishedSuccessfully) break;
					}

					if (newCurRowIncreaseAfterRow != null && newCurRowIncreaseAfterRow.HasFormat())
					{
						// checked turns an out-of-range row into OverflowException; this code sits
						// outside the try, so that exception leaves the method.
						int realRow = checked(currentBand.Range.Top + i + noMoreSegmentsOffset);
						if (newCurRowIncreaseAfterRow.ApplyFormat == null) this.OldOffset.SetRowFormat(realRow, newCurRowIncreaseAfterRow.GetXF(this.OldOffset));
						else this.OldOffset.SetRowFormat(realRow, newCurRowIncreaseAfterRow.GetFormat(this.OldOffset), newCurRowIncreaseAfterRow.ApplyFormat, true);
					}

					// Comment expressions are read with index j - 1, and null entries are skipped.
					for (int j = 1; j <= currentBand.FOrdinal[i].TimeZoneLabel.Length; j++)
					{
						TReportValue newPrefix = new TReportValue();
						TOneCellValue oneOrdinal = currentBand.FOrdinal[i].TimeZoneLabel[j - 1];
						// An expression made of a single constant part adds no comment.
						if (oneOrdinal != null && (oneOrdinal.Count != 1 || oneOrdinal[0].ValueType != TValueType.Const))
						{
							int chunkModifier = SaveChunk(currentBand, initialDeltaRow, oneOrdinal.AfterInsertion);
							if (recalculateStructure)
							{
								// With recalculateStructure the value is null, so Convert.ToString
								// yields an empty string and an empty comment is written.
								this.GetStreamCount(currentBand, newPrefix , -1, -1, -1);
							}
							else
							{
								oneOrdinal.Evaluate(0, 0, noMoreSegmentsOffset, chunkModifier, newPrefix);
							}
							if (newPrefix.Value is TRichString)
							{
								OldOffset.SetComment(currentBand.Range.Top + i + noMoreSegmentsOffset, oneOrdinal.AfterInsertion+ chunkModifier, newPrefix.Value as TRichString);
							}
							else
							{
								OldOffset.SetComment(currentBand.Range.Top + i + noMoreSegmentsOffset, oneOrdinal.AfterInsertion + chunkModifier, Convert.ToString(newPrefix.Value, CultureInfo.CurrentCulture));							
							}
						}


					}
				}
			}
			
			// Format ranges collected for the whole band are applied with the band's row shift and
			// initialDeltaRow as column shift.
			this.FindInnerType(deltaOrdinal, initialDeltaRow, newColsCore, newRowsCore);

			this.BadInput(currentBand, deltaOrdinal, initialDeltaRow, recalculateStructure);
		}

		/// <summary>
		/// Picks a cell's format when structure is recalculated and always clears the value. Order:
		/// ordinalValue when the empty-band setting is ClearDataOnly, else the row's format if row
		/// &gt; 0 and one is set, else the column's format if column &gt; 0, else the workbook
		/// default. Example: row 5 without a row format and column 3 with column format 12 gives XF
		/// 12. Passing -1 skips both lookups.
		/// </summary>
		private void GetStreamCount(TBand b1, TReportValue genResult, int ordinalValue, int l9, int m2)
		{
			genResult.Value = null;

			if (this.LookupSubject(b1) == TDeleteEmptyBands.ClearDataOnly)
			{
				genResult.XF = ordinalValue;
				return;
			}

			if (l9 > 0)
			{
				int rowStyle = OldOffset.GetRowFormat(l9);
				if (rowStyle >= 0) 
				{
					genResult.XF = rowStyle;
					return;
				}
			}

			if (m2 > 0) 
			{
				int colStyle = OldOffset.GetColFormat(m2);
				if (colStyle >=0)
				{
					genResult.XF = colStyle;
					return;
				}
			}

			genResult.XF = OldOffset.DefaultFormatId;
		}

		/// <summary>
		/// Used for this binding to delete or not empty columns.
		/// </summary>
		private TDeleteEmptyBands LookupSubject(TBand next)
		{
			if (next != null)
			{
				// Bands that insert no rows or columns use DeleteEmptyBandsFixed; a null band or
				// any other type uses DeleteEmptyBands.
				if (next.TagType == TBandType.ColumnsNoInsert || next.TagType == TBandType.RowsNoInsert) return this.DeleteEmptyBandsFixed;
			}
			return this.DeleteEmptyBands;
		}
		/// <summary>
		/// Without an injected band the column shift is just cat.
		/// </summary>
		private static int SaveChunk(TBand aband, int cat, int afterInsertion)
		{
			int returnValue = cat;
			if (aband.InjectedBand != null) returnValue += aband.InjectedBand.HasDefinition(afterInsertion);

			return returnValue;
		}

		/// <summary>
		/// Only for an injected band whose parent has a numeric tag: the row reaching
		/// MaxChunksCount is dropped and later rows move up one. Example: MaxChunksCount 3, rowOff
		/// 1: i = 1 gives 2, shift 1; i = 2 gives 3, skipped; i = 3 gives 4, shift 0, landing on
		/// the sheet row the skipped one would have used. MaxChunksCount 0 keeps rowOff.
		/// </summary>
		private static int NoMoreSegments(TBand band, int rowOff, int i)
		{
			if (band.HasInjectedBand && band.Parent.TagIsNumeric)
			{
				int firstUnusedSegment = band.Parent.MaxChunksCount;
				if (firstUnusedSegment == 0) return rowOff;

				if (i + rowOff == firstUnusedSegment) return int.MaxValue;  //Skips this row completly.
				if (i + rowOff > firstUnusedSegment) return rowOff - 1; //we remove the row we are on.
			}
			return rowOff;
		}


		/// <summary>
		/// Writes one cell at row Top + offset + i and column AfterInsertion + offset2. With
		/// ReplicaSet the value comes from the formula context, which callers must set; otherwise
		/// TypeLayout writes the value with its formula and HTML flags.
		/// </summary>
		private void MembersDefault( TBand crstackProc, int offset, int offset2, TReportValue genResult, int i, TOneCellValue oneOrdinal)
		{
			int stubInput = oneOrdinal.AfterInsertion + offset2;

			if (this.ReplicaSet)
			{
				checked
				{
					this.OldOffset.SetCellValue(crstackProc.Range.Top + offset + i, stubInput, genResult.FormulaContext.SetProcedures(this.OldOffset, genResult.XF), genResult.XF);
				}
			}
			else
			{
				checked
				{
					TypeLayout(crstackProc.Range.Top + offset + i, stubInput, genResult.Value, genResult.XF, genResult.IsFormula, genResult.HtmlMode);
				}
			}
		}

		/// <summary>
		/// Creates the shared TReportValue and the two empty range lists it points to; callers
		/// apply the lists later with FindInnerType.
		/// </summary>
		private void CompileStub(TDeferredActionList binding, TSheetEndSettings currentSubReport, out TReportValue prts, out TFormatRangeList newColsCore, out TFormatRangeList newRowsCore)
		{

			newColsCore = new TFormatRangeList();
			newRowsCore = new TFormatRangeList();
			
			MarkTask(binding, currentSubReport, out prts);
			prts.ColFormatRanges = newColsCore;
			prts.RowFormatRanges = newRowsCore;
		}

		/// <summary>
		/// The new value carries the deferred action list so evaluation can queue actions, and
		/// takes Autofit from the current sub-report.
		/// </summary>
		private void MarkTask(TDeferredActionList binding, TSheetEndSettings currentSubReport, out TReportValue prts)
		{
			prts = new TReportValue();
			prts.DeferredActions = binding;
			prts.Xls = OldOffset;
			prts.Autofit = currentSubReport.Autofit;
		}
	
		/// <summary>
		/// Applies every collected range, shifted by rProc rows and deltaOrdinal columns; both
		/// lists are handled alike, so their argument order does not change the result.
		/// </summary>
		private void FindInnerType(int rProc, int deltaOrdinal, TFormatRangeList newRowsCore, TFormatRangeList newCols)
		{
			foreach (TFormatRange addr in newRowsCore)
			{
				addr.AddScriptlet(OldOffset, rProc, deltaOrdinal);
			}
			foreach (TFormatRange addr in newCols)
			{
				addr.AddScriptlet(OldOffset, rProc, deltaOrdinal);
			}
		}

		/// <summary>
		/// True for full rows, row ranges and rows without insertion.
		/// </summary>
		internal static bool GetNegotiator(TBandType t)
		{
			switch (t)
			{
				case TBandType.FullRows:
				case TBandType.RowRange:
				case TBandType.RowsNoInsert:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// True for the column kinds that mirror GetNegotiator.
		/// </summary>
		internal static bool HasNewEndpoint(TBandType t)
		{
			switch (t)
			{
				case TBandType.FullColumns:
				case TBandType.ColumnRange:
				case TBandType.ColumnsNoInsert:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// True only for an injected band whose RecordCount is at most LastResponse.
		/// </summary>
		private static bool SaveToStream(TBand currentBand)
		{
			if (!currentBand.HasInjectedBand) return false;
			return currentBand.RecordCount <= currentBand.LastResponse;
		}

		/// <summary>
		/// A row band qualifies unless SaveToStream holds; FindButton applies the same rule to
		/// column bands.
		/// </summary>
		internal static bool PrepareAsync(TBand currentBand)
		{
			if (!GetNegotiator(currentBand.TagType))
			{
				return false;
			}
			return !SaveToStream(currentBand);
		}


		internal static bool FindButton(TBand currentBand)
		{
			if (!HasNewEndpoint(currentBand.TagType)) return false;

			return !SaveToStream(currentBand);
		}

		internal static void AsStringValue(List<ITemplateItem> newList, TBandList pList, TDeferredActionList param)
		{
			// The collection is walked in reverse before the sort, so the final order comes only
			// from DoubleOBjN. Items of kind DataOnly are left out.
			for (int i = pList.Count - 1; i >= 0; i--)
			{
				if (pList[i].TagType != TBandType.DataOnly) newList.Add((ITemplateItem)pList[i]);
			}
			for (int i = param.Count - 1; i >= 0; i--)
			{
				newList.Add((ITemplateItem)param[i]);
			}
			newList.Sort(TBandList.DoubleOBjN);
		}


		/// <summary>
		/// Walks the sorted items from last to first. Child bands go to ShowNoMeetings with the
		/// same shifts; deferred actions run against the sheet with coordinates built from the
		/// shifts, the band's inserted rows and columns and its shifted bottom-right corner. Items
		/// of any other kind are ignored.
		/// </summary>
		private void OtherOperators(List<ITemplateItem> allVars, int deltaOrdinal, int cat, TBand currentBand, TSheetEndSettings currentSubReport)
		{
			for (int i = allVars.Count - 1; i >= 0; i--)
			{
				TBand subReportBand = allVars[i] as TBand;
				if (subReportBand != null) this.ShowNoMeetings(subReportBand, deltaOrdinal, cat, currentSubReport);
				else
				{
					TDeferredAction img = allVars[i] as TDeferredAction;
					if (img != null)
					{
						TWaitingCoords list = new TWaitingCoords(deltaOrdinal, cat, currentBand.InsertedRows + currentBand.StateLocked.ToChar(currentBand.Range.Right + cat), 
                            currentBand.InsertedCols + currentBand.PreJitGrant.ToChar(currentBand.Range.Bottom + deltaOrdinal), 
                            currentBand.Range.Bottom + deltaOrdinal, currentBand.Range.Right + cat);
						img.Execute(OldOffset, list, currentBand);
					}
				}
			}
		}

		internal void CreateCore(TBand currentBand, int deltaOrdinal, int cat, TDeferredActionList param, TSheetEndSettings currentSubReport)
		{
			TBandList pList = currentBand.Children;
			// Capacity covers every child band and deferred action, though DataOnly bands are left
			// out.
			List<ITemplateItem> allVars = new List<ITemplateItem>(pList.Count + param.Count);

			AsStringValue(allVars, pList, param);
			OtherOperators(allVars, deltaOrdinal, cat, currentBand, currentSubReport);
		}

		/// <summary>
		/// Evaluates a header or footer text as a template expression with no row or column shift
		/// and returns it as text; a null result becomes an empty string. The parsed expression is
		/// disposed when the using block ends.
		/// </summary>
		private string MakeSafeValue(string p, TBand currentBand)
		{
			using (TOneCellValue arg = ReadAllForward(p, -1, currentBand))
			{
				// A value made of a single constant part is returned unchanged, as is a null parse
				// result.
				if (arg != null && (arg.Count != 1 || arg[0].ValueType != TValueType.Const))
				{
					TReportValue genResult0 = new TReportValue();

					arg.Evaluate(0, 0, 0, 0, genResult0);
					return Convert.ToString(genResult0.Value, CultureInfo.CurrentCulture);
				}
			}
			return p;
		}
		private void SetTimeRange(TBand crstackProc)
		{
			// All six header and footer texts are processed, then written back to the sheet in one
			// call.
			FlexCel.Core.THeaderAndFooter hf =  this.OldOffset.GetPageHeaderAndFooter();
			hf.DefaultHeader = MakeSafeValue(hf.DefaultHeader, crstackProc);
			hf.DefaultFooter = MakeSafeValue(hf.DefaultFooter, crstackProc);
			hf.EvenHeader = MakeSafeValue(hf.EvenHeader, crstackProc);
			hf.EvenFooter = MakeSafeValue(hf.EvenFooter, crstackProc);
			hf.FirstHeader = MakeSafeValue(hf.FirstHeader, crstackProc);
			hf.FirstFooter = MakeSafeValue(hf.FirstFooter, crstackProc);
			this.OldOffset.SetPageHeaderAndFooter(hf);
		}

		/// <summary>
		/// Setting Label6 to null after disposing makes repeated calls do nothing.
		/// </summary>
		internal void CreateChange()
		{
			if (Label6 != null) 
			{ 
				Label6.Dispose(); 
				Label6 = null; 
			}
		}

		/// <summary>
		/// Marks every band with SetUpdated, then drops the list; with no list it only leaves
		/// AllBands null.
		/// </summary>
		private void RunAnimateHide()
		{
			if (AllBands != null)
			{
				foreach (TBand band in AllBands)
				{
					band.SetUpdated();
				}
			}
			AllBands = null;
		}

        protected override void Dispose(bool disposing)
        {
            // The finally block makes base.Dispose run even if disposing a field throws; fields
            // are released only when disposing is true.
            try
            {
				if (disposing)
				{
					if (LessEqual!=null) { LessEqual.Dispose(); LessEqual = null; }
					if (Label6!=null) { Label6.Dispose(); Label6 = null; }
				}
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }

}

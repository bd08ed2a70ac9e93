/*
 * Evaluates an aggregate over a criteria range. The criteria range, the criteria value and an
 * optional separate value range are read; then CreateOutRec scans the stored cells through
 * GetBlobStorage and feeds each matching value to the subclass's ClearRules. GetPopReceipt then
 * accounts for cells the scan never visits, and WriteToSync's result is returned. When a reference
 * argument is an array, Evaluate repeats this for each cell of an array result.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal abstract class ProactiveModel: HttpFile
	{
		/// <summary>
		/// Called once after the scan with the number of visited cells and the total cell count of
		/// the range, so subclasses can account for empty cells.
		/// </summary>
		protected abstract void GetPopReceipt(long waitingOn, long sizeCmp, ref TValueAndCount fbTemp, SpecBaseBase times);

		internal ProactiveModel(int uiCount, TParsedTokenKind trailingToken, TFunctionAndCache uiSizingPolicy)
			: base(uiCount, trailingToken, uiSizingPolicy)
		{
		}

		internal override object Evaluate(TParsedTokenList at_first_push, TFormulaCellContext supportsUnder, TRangeAggregator lastUpdatedGmt, TEvalState useOldTimes, TEvaluationId workersOfficial)
		{
			DocumentLine ti = null;

			object[,] vArrayResults;
			object[,] AErrorHandling = null;
 
			// BusEvents is forced to true for the whole evaluation and restored in the finally
			// block, even on early returns.
			bool oldUseUtf = useOldTimes.BusEvents;
			useOldTimes.BusEvents = true;
			try
			{
				// Arguments come off the list last to first, so with more than two arguments the
				// separate value range is read first, into ti or AErrorHandling.
				if(FArgCount > 2)
				{
					TFlxFormulaErrorValue error = GetViewType(at_first_push, supportsUnder, useOldTimes, ref workersOfficial, ref ti, out AErrorHandling);
					if (error != TFlxFormulaErrorValue.Unknown) return error;
				}
				
				// On an error the list is rewound to the saved position; if Retrieve then fails,
				// the result is #N/A.
				int resultXSecond1 = at_first_push.AssignTest();
				object vaRes = at_first_push.EvaluateNext(supportsUnder, useOldTimes, workersOfficial);
				if (vaRes is TFlxFormulaErrorValue)
				{
					at_first_push.FillProperties(resultXSecond1);
					if (!at_first_push.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
				}

				DocumentLine c;
				TFlxFormulaErrorValue error1 = TParsedToken.DecompileNodes(at_first_push, supportsUnder, useOldTimes, workersOfficial, out c, out vArrayResults, supportsUnder.CurrentSearch);
				if (error1 != TFlxFormulaErrorValue.Unknown) return error1;

				// An array result is built when either reference argument is an array; its size is
				// the smaller of the two shapes in each dimension, so 3x2 and 2x4 give 2x2.
				if (vArrayResults != null || AErrorHandling != null)
				{
					int maxRow = 0;
					int maxCol = 0;
					if (vArrayResults != null)
					{
						maxRow = vArrayResults.GetLength(0);
						maxCol = vArrayResults.GetLength(1);
					}

					if (AErrorHandling != null)
					{
						if (vArrayResults == null || AErrorHandling.GetLength(0) < maxRow) maxRow = AErrorHandling.GetLength(0);
						if (vArrayResults == null || AErrorHandling.GetLength(1) < maxCol) maxCol = AErrorHandling.GetLength(1);
					}

					object[,] vResult = new object[maxRow, maxCol];
					object[,] methodResults = vaRes as object[,];
					for (int CandidateRow = 0; CandidateRow < maxRow; CandidateRow++)
					{
						for (int currentColumn = 0; currentColumn < maxCol; currentColumn++)
						{
							bool IShowExcel;
							DocumentLine xvalues = MapWithRemap1(vArrayResults, c, vResult, CandidateRow, currentColumn, out IShowExcel);
							if (IShowExcel) continue;

							DocumentLine yValues = MapWithRemap1(AErrorHandling, ti, vResult, CandidateRow, currentColumn, out IShowExcel);
							if (IShowExcel) continue;

							// A scalar criteria, or a 1x1 array, is reused for every cell.
							object methodResult = vaRes;
							if (methodResults != null)
							{
								if (methodResults.GetLength(0) == 1 && methodResults.GetLength(1) == 1)
								{
									methodResult = methodResults[0, 0];
								}
								else
								{
									int methodResultsRow = CandidateRow;
									int methodResultsCol = currentColumn;
									// A single-column criteria against a single-row result, or the
									// reverse, is read transposed: with maxRow 1 and criteria 3x1,
									// cell (0,2) uses criteria (2,0).
									if (maxRow == 1 && methodResults.GetLength(1) == 1 || maxCol == 1 && methodResults.GetLength(0) == 1)
									{
										methodResultsRow = currentColumn;
										methodResultsCol = CandidateRow;
									}

									if (methodResultsRow < methodResults.GetLength(0)
										&& methodResultsCol < methodResults.GetLength(1))
									{
										methodResult = methodResults[methodResultsRow, methodResultsCol];
									}
									else
									{
										methodResult = false; //This is the result Excel gives in this case, so we will use that.
									}
								}
							}

							// MapWithRemap1 falls back to the scalar c and ti when no array
							// supplied a reference for this cell.
							vResult[CandidateRow, currentColumn] = ResetPassword(supportsUnder, useOldTimes, workersOfficial, yValues, ref methodResult, xvalues);
						}
					}

					return TParsedToken.SetFullName(vResult);
				}
				else
				{
					// The criteria value may still be an array here; ResetPassword expands it.
					return ResetPassword(supportsUnder, useOldTimes, workersOfficial, ti, ref vaRes, c);
				}
			}
			finally
			{
				useOldTimes.BusEvents = oldUseUtf;
			}
		}

		/// <summary>
		/// Returns #VALUE! unless each reference is a single area. The value range defaults to the
		/// criteria range, and only its top-left corner is passed on, so it takes the criteria
		/// range's shape.
		/// </summary>
		private object ResetPassword(TFormulaCellContext adminEmail, TEvalState proposedType, TEvaluationId dcValue, DocumentLine generateDynamic, ref object currentView, DocumentLine DBConnnection)
		{
			if (DBConnnection.ResourceTypeIs() || DBConnnection.AssetFilenames != 1) return TFlxFormulaErrorValue.ErrValue;

			ScriptResult nextRow = generateDynamic == null? DBConnnection: generateDynamic;
			if (nextRow.ResourceTypeIs() || nextRow.AssetFilenames != 1) return TFlxFormulaErrorValue.ErrValue;

			object[,] MethodArray;
			object[,] PForWhile;
			// An array criteria gives an array result of the same shape, each element evaluated
			// against the whole range.
			if (TParsedToken.SetMode(currentView, out MethodArray, out PForWhile))
			{
				for (int CandidateRow = 0; CandidateRow < MethodArray.GetLength(0); CandidateRow++)
				{
					for (int currentColumn = 0; currentColumn < MethodArray.GetLength(1); currentColumn++)
					{
						currentView = TParsedToken.ReadFile(PForWhile[CandidateRow, currentColumn], adminEmail.Dates1904);
						MethodArray[CandidateRow, currentColumn] = CreateOutRec(DBConnnection[0][0].Defaulto, DBConnnection[0][0].FireMethod, DBConnnection[0][0].GetterRole, DBConnnection[0][0].Scrollable, DBConnnection[0][1].GetterRole, DBConnnection[0][1].Scrollable, nextRow[0][0].Defaulto, nextRow[0][0].FireMethod, nextRow[0][0].GetterRole, nextRow[0][0].Scrollable, currentView, proposedType, dcValue);
					}
				}

				return TParsedToken.SetFullName(MethodArray);
			}

			currentView = TParsedToken.ReadFile(currentView, adminEmail.Dates1904);
			return CreateOutRec(DBConnnection[0][0].Defaulto, DBConnnection[0][0].FireMethod, DBConnnection[0][0].GetterRole, DBConnnection[0][0].Scrollable, DBConnnection[0][1].GetterRole, DBConnnection[0][1].Scrollable, nextRow[0][0].Defaulto, nextRow[0][0].FireMethod, nextRow[0][0].GetterRole, nextRow[0][0].Scrollable, currentView, proposedType, dcValue);
		}

		internal object CreateOutRec(ExcelFile sourceFile, int yearMove, int BeginColumn, int currColII, int EndRow, int EndColumn, ExcelFile otherFile, int toColWcs, int otherFirstRow, int InvalidSQLStatementException, object Max2, TEvalState BeginRow, TEvaluationId allowUnderscores)
    {
			int fromRow = 0;
			TParsedToken.SendRunnerPage(ref fromRow, ref fromRow, ref BeginColumn, ref  currColII, ref EndRow, ref EndColumn); //Now we can calculate using 1-based colums.
			TValueAndCount unaryMutator = new TValueAndCount(0, 0);

			SpecBaseBase bTest = SpecBaseBase.AddNamespaces(Max2, -1, true);

			// isRange is true when values come from somewhere other than the criteria cells:
			// another file, another sheet, or another top-left corner.
			bool isRange = (object)sourceFile != (object)otherFile || yearMove != toColWcs || BeginColumn != otherFirstRow || currColII != InvalidSQLStatementException;
			long ConstEndColumn = 0;

			// Rows after this count are never scanned, so a range reaching past the sheet's rows
			// stops at the last one the sheet reports.
			int lastUsedRow = sourceFile.GetRowCount(yearMove);
			GetBlobStorage(sourceFile, yearMove, BeginColumn, currColII, EndRow, EndColumn, otherFile, toColWcs, otherFirstRow, InvalidSQLStatementException, BeginRow, allowUnderscores, 
				ref unaryMutator, isRange, ref ConstEndColumn, lastUsedRow, bTest);

			// The total is computed in long: rows 1..10 and columns 2..4 give 10*3 = 30, and a
			// very large range cannot overflow int here.
			GetPopReceipt(ConstEndColumn, (((long)EndRow-(long)BeginColumn+1)*(EndColumn-currColII+1)), ref unaryMutator, bTest);
			return WriteToSync(unaryMutator);
		}

		/// <summary>
		/// Walks only the stored cells of the criteria range, row by row and right to left,
		/// counting each visit in cachedCloud and passing matching values to ClearRules; it returns
		/// early as soon as hello1.StateDef is set.
		/// </summary>
		protected void GetBlobStorage(ExcelFile sheet, int reviewsSize, int firstSortRow, int reversed4, int defaultRoute, int fragmentWas, ExcelFile otherX, int writerName, int otherConst, int localAddresses, TEvalState hello1, TEvaluationId largerThanList,
			ref TValueAndCount nthResult, bool cachedType, ref long cachedCloud, int readWorkspace, SpecBaseBase newProcessName)
		{
			// Only needed when values come from another range and empty criteria cells match,
			// because those empty cells are not stored and the first loop never sees them.
			bool hasAlErrors = cachedType && newProcessName.FindOneById(null);
			for (int readTask = firstSortRow; readTask <= defaultRoute; readTask++)
			{
				if (readTask > readWorkspace) break;
				// Starts at the index ColToIndex gives for the last column and steps down; column
				// 0 and columns past the range are skipped, and the first column left of the range
				// ends the row.
				for (int currentColumn3 = sheet.ColToIndex(reviewsSize, readTask, fragmentWas); currentColumn3 > 0; currentColumn3--)
				{
					int columnToBeUpdated = sheet.ColFromIndex(reviewsSize, readTask, currentColumn3);
					if (columnToBeUpdated <= fragmentWas && columnToBeUpdated != 0)
					{
						if (columnToBeUpdated < reversed4) break;

						cachedCloud++;
						object wsValue = TParsedToken.ReadFile(sheet.Adjust(reviewsSize, readTask, columnToBeUpdated, currentColumn3, hello1, largerThanList), sheet.OptionsDates1904);

						// After an abort the caller still runs GetPopReceipt and WriteToSync on
						// the partial accumulator.
						if (hello1.StateDef) return;
						if (newProcessName.FindOneById(wsValue))
						{
							double CandidateValue;
							TCellType cellType;
							TFlxFormulaErrorValue error;
							if (cachedType)
							{
								// The value is read at the same offset in the other range:
								// criteria cell row 5, column 3 in a range from row 2, column 1,
								// against a range from row 10, column 20, reads row 13, column 22.
								CandidateValue = otherX.UpdateQuery(writerName, otherConst + readTask - firstSortRow, localAddresses + columnToBeUpdated - reversed4, -1, hello1, largerThanList, out cellType, out error);
							}
							else
							{
								CandidateValue = TExcelTypes.GetTypedValue(wsValue, out cellType, out error);
							}

							if (hello1.StateDef) return;

							// Whether the cell is a number is passed on, so each subclass decides
							// whether to fold the value in.
							ClearRules(CandidateValue, cellType == TCellType.Number, ref nthResult);
						}
					}
				}

				if (hasAlErrors)
				{
					int sr_lastAllColumn3 = localAddresses + fragmentWas - reversed4;
					for (int secondSortColumn = otherX.ColToIndex(writerName, otherConst + readTask - firstSortRow, sr_lastAllColumn3); secondSortColumn > 0; secondSortColumn--)
					{
						int mapBitOfSetColumn = otherX.ColFromIndex(writerName, otherConst + readTask - firstSortRow, secondSortColumn);
						if (mapBitOfSetColumn <= sr_lastAllColumn3 && mapBitOfSetColumn != 0)
						{
							if (mapBitOfSetColumn < localAddresses) break;

							int ifColumn1_secondStepColumn = sheet.ColToIndex(reviewsSize, readTask, reversed4 + mapBitOfSetColumn - localAddresses);
							// Only cells whose counterpart in the criteria range is not stored are
							// taken here, since stored ones were handled above; they count as
							// visited so GetPopReceipt does not add them again.
							if (sheet.ColFromIndex(reviewsSize, readTask, ifColumn1_secondStepColumn) != reversed4 + mapBitOfSetColumn - localAddresses)
							{
								cachedCloud++;
								TCellType cellType;
								TFlxFormulaErrorValue error;
								double CandidateValue = otherX.UpdateQuery(writerName, otherConst + readTask - firstSortRow, mapBitOfSetColumn, secondSortColumn, hello1, largerThanList, out cellType, out error);
								if (hello1.StateDef) return;

								ClearRules(CandidateValue, cellType == TCellType.Number, ref nthResult);
							}
						}
					}
				}
			}
		}
	}
}

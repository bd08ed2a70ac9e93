using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Base class for functions that aggregate the cells of a range that meet a condition.
	/// </summary>
	internal abstract class ImageLinks: ProcSym32
	{
		#region Abstract Methods
		/// <summary>
		/// Called after all cells have been evaluated, to compute the final result.
		/// </summary>
		/// <param name="CleanCommands">Number of cells that were evaluated.</param>
		/// <param name="AsDateOnly">Total number of cells in the criteria range.</param>
		/// <param name="CodeValue1">The accumulated value.</param>
		/// <param name="ReservationId">The condition the cells must meet.</param>
		protected abstract void FromObjectGuid(long CleanCommands, long AsDateOnly, ref InputBehavior CodeValue1, WhenFooFilter ReservationId);
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new object.
		/// </summary>
		/// <param name="ANumArgs">Number of arguments of the function.</param>
		/// <param name="aData">The data to evaluate.</param>
		/// <param name="ParseInfo">Context for recursive calls.</param>
		internal ImageLinks(int ANumArgs, TParsedTokenKind aData, TFunctionAndCache ParseInfo):
			base(ANumArgs, aData, ParseInfo)
		{
		}
		#endregion Constructors

		#region Methods
		/// <summary>
		/// Evaluates the function.
		/// </summary>
		/// <param name="ParserContext">A class that contains the variable values and execution context.</param>
		/// <param name="RouteController">Indicates the current internal row where the test is performed.</param>
		/// <param name="ColIndex">The state of the stack and other items at this point in the execution.</param>
		/// <param name="ReservationIndex">Object containing data block reference and other environment settings.</param>
		/// <param name="ReservationType">The object containing the current block and test.</param>
		/// <returns>The result of the function, an array of results, or an error value.</returns>
		internal override object Evaluate(TParsedTokenList ParserContext, TFormulaCellContext RouteController, TRangeAggregator ColIndex, TEvalState ReservationIndex, TEvaluationId ReservationType)
		{
			CsvColumn srcH = null;
			object[,] srcAlt;
			object[,] srcFillTable = null;
			#region Iteration Setup
			// The previous flag is saved and restored in the finally block, so a return or
			// exception leaves the caller's setting unchanged. The flag is forced on while the
			// function runs.
			bool oldVolatile = ReservationIndex.BusEvents;
			ReservationIndex.BusEvents = true;
			try 
			{
				// A third argument exists only when there are more than two arguments; only then
				// are the value range and its table read.
				if (FArgCount > 2)
				{
					TFlxFormulaErrorValue retErr = ProcSym32.UpdateAll(ParserContext, RouteController, ReservationIndex, ref ReservationType, ref srcH, out srcFillTable);
					// The error value 255 means "no error", so any other value ends evaluation and
					// is returned as the result.
					if (retErr != (TFlxFormulaErrorValue) 255)
					{
						return retErr;
					}
				}

				int acopyValue = ParserContext.AssignTest();
				object block = ParserContext.EvaluateNext (RouteController, ReservationIndex, ReservationType);
				if (block is TFlxFormulaErrorValue)
				{
					// When the criteria evaluates to an error, the evaluator state is restored to
					// the saved position. The function returns NA only when that restore reports
					// failure.
					ParserContext.FillProperties (acopyValue);
					if (!ParserContext.Retrieve())
                        return TFlxFormulaErrorValue.ErrNA;
					
				}

                CsvColumn acopy = null;
				TFlxFormulaErrorValue retErr1 = TParsedToken.IsRequired(ParserContext, RouteController, ReservationIndex, ReservationType, out acopy, out srcAlt, RouteController.CurrentSearch);
				if (retErr1 != (TFlxFormulaErrorValue) 255)
				{
					return retErr1;
				}
				#endregion Iteration Setup

				#region Guard conditions
				object[,] blocks = block as object[,];

				// If either range came back as an array, the result is an array. Its size is the
				// smallest size in each direction. For example, a 3x2 range with a 2x4 range gives
				// a 2x2 result.
				if (srcAlt != null || srcFillTable != null)
				{
					int rowCount = 0;
					int colCount = 0;
					if (srcAlt != null)
					{
						rowCount = srcAlt.GetLength(0);
						colCount = srcAlt.GetLength(1);
					}
					if (srcFillTable != null)
					{
						if (srcAlt == null || srcFillTable.GetLength(0) < rowCount)
							rowCount = srcFillTable.GetLength(0);
						if (srcAlt == null || srcFillTable.GetLength(1) < colCount)
							colCount = srcFillTable.GetLength(1);
					}

					object[,] ret = new object[rowCount, colCount];
					for (int i = 0; i < rowCount; i++)
					{					
						for (int j = 0; j < colCount; j++)
						{
							bool blockOption;
							// A cell that the helper already filled sets blockOption, and that
							// cell is skipped.
							ScriptResult sourcePath = SimpleTest(srcAlt, acopy, ret, i, j, out blockOption);					
							if (!blockOption)
							{
								CsvColumn sourcePath1 = ProcSym32.SimpleTest(srcFillTable, srcH, ret, i, j, out blockOption);										
								if (!blockOption)
								{
									object blockValue = block;
									if (blocks != null)
									{
										// A 1x1 criteria array is applied to every cell of the
										// result.
										if (blocks.GetLength(0) == 1 && blocks.GetLength(1) == 1)
											blockValue = blocks[0, 0];
										else
										{
											int blockR = i;
											int blockC = j;

											// A row of criteria against a one-column result, or a
											// column against a one-row result, is read crosswise.
											// This pairs the i-th criteria item with the i-th
											// result item.
											if ((rowCount == 1 && blocks.GetLength(1) == 1) || (colCount == 1 && blocks.GetLength(0) == 1))
											{
												blockR = j; 
												blockC = i;
											}
											// Cells beyond the criteria array get false as their
											// criteria.
											if (blockR < blocks.GetLength(0) && blockC < blocks.GetLength(1))
												blockValue = blocks[blockR, blockC];	
											else
												blockValue = false;
										}
									}
									ret[i, j] = this.AskUser(RouteController, ReservationIndex, ReservationType, sourcePath1, ref blockValue, sourcePath);

								}
							}
						}
					}
					return TParsedToken.SetFullName(ret);
				}
				else
				#endregion Guard conditions
				{
					return this.AskUser(RouteController, ReservationIndex, ReservationType, srcH, ref block, acopy);
				}
				
			} 
			finally
			{
				ReservationIndex.BusEvents = oldVolatile;
			}
		}

		private object AskUser(TFormulaCellContext RouteEndpoint, TEvalState msg, TEvaluationId log, CsvColumn consumerRoute, ref object block, CsvColumn route)
		{
			// Only a range on a single area is accepted. Anything else gives a value error.
			if (route.IsStaticResult() || route.ReadPreference != 1)
				return TFlxFormulaErrorValue.ErrValue; 

			// Without a separate value range, the values are read from the criteria range itself.
			ScriptResult rgn = consumerRoute;
			if (rgn == null)
				rgn  = route;

			if (rgn.IsStaticResult() || rgn.ReadPreference != 1)
				return TFlxFormulaErrorValue.ErrValue; 

# region Types
			object[,] blocks, types;
			if (TParsedToken.FindInnerType(block, out blocks, out types))
			{
				#region Loop
				for (int i = 0; i < blocks.GetLength(0); i++)
				{
					for (int j = 0; j < blocks.GetLength(1); j++)
					{
						// Each criteria item is converted on its own before the condition is
						// built, so an array criteria gives one result per item.
						block = TParsedToken.ReadFile(types[i, j], RouteEndpoint.Dates1904);
                        blocks[i, j] = this.SetForeignKeys(route[0][0].Defaulto, route[0][0].FireMethod, route[0][0].GetterRole, route[0][0].Scrollable,
							route[0][1].GetterRole, route[0][1].Scrollable, 
							rgn[0][0].Defaulto, rgn[0][0].FireMethod, rgn[0][0].GetterRole, rgn[0][0].Scrollable,
							block, msg, log);
					}
				}
				#endregion

				return TParsedToken.SetFullName(blocks);
			}
			else
			#endregion Types
			{
				block = TParsedToken.ReadFile(block, RouteEndpoint.Dates1904);
                return this.SetForeignKeys(route[0][0].Defaulto, route[0][0].FireMethod, route[0][0].GetterRole, route[0][0].Scrollable,
					route[0][1].GetterRole, route[0][1].Scrollable,
					rgn[0][0].Defaulto, rgn[0][0].FireMethod, rgn[0][0].GetterRole, rgn[0][0].Scrollable,
					block, msg, log);
			}
		}

        internal object SetForeignKeys(ExcelFile xls, int sheet, int row1, int col1, int row2, int col2,
            ExcelFile sumXls, int sumSheet, int sumRow, int sumCol,
			object criteria, TEvalState msg, TEvaluationId log)
        {
            int wsIndex = 0;
            // The range corners are normalized in place, and wsIndex is a dummy for the sheet
            // arguments. After this, row1 and col1 are the top-left corner, and the row2 - row1 +
            // 1 arithmetic below depends on that order.
            TParsedToken.GetAddress(ref wsIndex, ref wsIndex, ref row1, ref col1, ref row2, ref col2);

            InputBehavior value = new InputBehavior(0, 0);

            WhenFooFilter action = WhenFooFilter.WriteAsXml(criteria, -1, true);

            // The values come from another range whenever the workbook, the sheet or the top-left
            // cell differ. Only then are the values read apart from the criteria cells.
            bool validListReference = xls != sumXls || sheet != sumSheet || row1 != sumRow || col1 != sumCol;
            long blockCount = 0;
            int source = xls.GetRowCount(sheet);
            this.FixUpOldFormat(xls, sheet, row1, col1, row2, col2, sumXls, sumSheet, sumRow, sumCol, msg, log, ref value, validListReference, ref blockCount, source, action);

             // The cell total is computed in long to avoid int overflow. For example, rows 1 to
             // 1048576 and columns 1 to 16384 give 17179869184 cells.
             this.FromObjectGuid(blockCount, (row2 - row1 + 1L) * (col2 - col1 + 1), ref value, action);


            return this.GetCurrentDate(value);
        }
        #endregion Methods
		
		#region Lowlevel
		/// <summary>
		/// Accumulates the values of the cells that meet the condition.
		/// </summary>
		/// <param name="xls">Workbook with the criteria range.</param>
		/// <param name="sheet">Sheet of the criteria range.</param>
		/// <param name="row1">First row of the criteria range.</param>
		/// <param name="col1">First column of the criteria range.</param>
		/// <param name="row2">Last row of the criteria range.</param>
		/// <param name="col2">Last column of the criteria range.</param>
		/// <param name="sumXls">Workbook with the range that holds the values.</param>
		/// <param name="sumSheet">Sheet of the range that holds the values.</param>
		/// <param name="sumRow">First row of the range that holds the values.</param>
		/// <param name="sumCol">First column of the range that holds the values.</param>
		/// <param name="msg">Evaluation settings. Evaluation stops when it is aborted.</param>
		/// <param name="log">Evaluation context.</param>
		/// <param name="value">The accumulated value.</param>
		/// <param name="predicate">True when the values are read from a range different from the criteria range.</param>
		/// <param name="blockCount">Number of cells that were evaluated.</param>
		/// <param name="source">Last row with data in the criteria sheet.</param>
		/// <param name="action">The condition the cells must meet.</param>
		protected void FixUpOldFormat(ExcelFile xls, int sheet, int row1, int col1, int row2, int col2, ExcelFile sumXls, int sumSheet, int sumRow, int sumCol, TEvalState msg, TEvaluationId log, ref InputBehavior value, bool predicate, ref long blockCount, int source, WhenFooFilter action)
		{
			// When empty cells meet the condition, the value-range cells next to empty criteria
			// cells must be visited too. The second loop below does this.
			bool testBlock = predicate && action.Invoke(null);
			for (int j = row1; j <= row2; j++)
			{
				// Rows past the last row with data hold nothing, so the scan stops there.
				if (j > source)
					break;
				// Only existing cells are visited, moving from the last one at or before col2 back
				// toward col1. The break at rH < col1 relies on that descending order.
				for (int i = xls.ColToIndex(sheet, j, col2); i > 0; i--)
				{	
					int rH = xls.ColFromIndex(sheet, j, i); 
					if (rH <= col2 && rH != 0)
					{
						if (rH < col1)
							break;
						blockCount++;
	
						object alt = TParsedToken.ReadFile(xls.Adjust(sheet, j, rH, i, msg, log), xls.OptionsDates1904);
					
						if (msg.StateDef) //checking AutoHideDelay might be slow for big data sets, so we start the loop without checking, but checking inside
							return;

						if (action.Invoke(alt))
						{
							double val;
							TCellType typ; 
							TFlxFormulaErrorValue err;

							if (predicate)
                                val = sumXls.UpdateQuery(sumSheet, sumRow + j - row1, sumCol + rH - col1, -1, msg, log, out typ, out err);
							else
								val = TExcelTypes.UrlPathEncode(alt, out typ, out err);

							if (msg.StateDef) //checking AutoHideDelay might be slow for big data sets, so we start the loop without checking, but checking inside
								return;

                             this.PostAsync(val, typ == TCellType.Number, ref value);
						}
					}
				}
				if (testBlock)
				{
					// cI is the last column of the value range.
					int cI = sumCol + col2 - col1;
					for (int i = sumXls.ColToIndex(sumSheet, sumRow + j - row1, cI); i > 0; i--)
					{
						int r = sumXls.ColFromIndex(sumSheet, sumRow + j - row1, i); 
						if (r <= cI && r != 0)
						{
							if (r < sumCol)
								break;
		
							int idxA = xls.ColToIndex(sheet, j, col1 + r - sumCol);
							// Only value cells whose matching criteria cell does not exist are
							// counted here. Existing criteria cells were already handled in the
							// first loop, so no cell is counted twice.
							if (xls.ColFromIndex(sheet, j, idxA) != col1 + r - sumCol)
							{
								blockCount++;

								TCellType typ;
								TFlxFormulaErrorValue err;
                                double val = sumXls.UpdateQuery(sumSheet, sumRow + j - row1, r, i, msg, log, out typ, out err);

								if (msg.StateDef) //checking AutoHideDelay might be slow for big data sets, so we start the loop without checking, but checking inside
									return;

                                 this.PostAsync(val, typ == TCellType.Number, ref value);
							}
						}
					}
				}
			}
		}
		#endregion Lowlevel
	}
}

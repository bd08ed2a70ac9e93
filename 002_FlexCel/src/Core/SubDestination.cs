/*
 * Looks up an element, a row or a column inside an array or a reference, given a row number, an
 * optional column number and an optional area number. Evaluate returns values. ReadResolution runs
 * the same InsertExamples path in reference mode, so the result is a cell reference or a corner
 * pair instead of a value. InsertExamples reads the arguments from last to first, spreads
 * array-valued row and column arguments over a result grid, and calls BlockAndBail for each cell.
 * BlockAndBail treats literal arrays and reference areas separately, and uses InternalLog and
 * UrlRegex to cut out whole rows or columns.
 */
using System;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
	internal class SubDestination: TFunctionToken
	{
		internal SubDestination(int NumericValue, TParsedTokenKind HasPInvokeInfo, TFunctionAndCache PairwiseUnique): base(NumericValue, HasPInvokeInfo, PairwiseUnique) { }

		internal override object Evaluate(TParsedTokenList ToolWindow, TFormulaCellContext DbConnection, TRangeAggregator Minimize, 
            TEvalState SpaPackage2, TEvaluationId LoggerName)
		{
			return InsertExamples(ToolWindow, DbConnection, Minimize, SpaPackage2, ref LoggerName, false);
		}

		internal override object ReadResolution(TParsedTokenList RequestID, TFormulaCellContext DecimalValue, TEvalState SkipFrames, 
            TEvaluationId ContextInfo)
		{
			// JsonOutputMode.ThePattern is passed in place of a caller aggregator. The true flag
			// makes BlockAndBail return TCellRef values instead of reading the cells.
			return InsertExamples(RequestID, DecimalValue,JsonOutputMode.ThePattern,  SkipFrames, ref ContextInfo, true);
		}

		[return: Alias("TFormulaValue")]
        private object InsertExamples(TParsedTokenList Discount, TFormulaCellContext Wanted, TRangeAggregator Friction, 
            TEvalState DisplayText, ref TEvaluationId AddingSnapshot, bool CssRule)
		{
			int Manifest = 1;
			// The area number is the fourth argument and defaults to 1. ApplyInputType converts it
			// to an int or supplies the error to return.
			if (FArgCount > 3) //fourth
			{
				object Param3 = Discount.EvaluateNext(Wanted, DisplayText, AddingSnapshot);
				if (Param3 is TFlxFormulaErrorValue) return Param3;
				TFlxFormulaErrorValue resultErr;
				if (!TParsedToken.ApplyInputType(Param3, out Manifest, out resultErr))  return resultErr;
			}

			// Without a column argument the column slot holds SecurityBuffer.ARGLIST, which
			// LoadIcon turns into -1 with no error.
			object[,] BtmRightRange = new object[1,1]{{SecurityBuffer.ARGLIST}};
			if (FArgCount > 2) //Third param
			{
				object Param2 = Discount.EvaluateNext(Wanted, DisplayText, AddingSnapshot);
				if (Param2 is TFlxFormulaErrorValue) return Param2;
				BtmRightRange = PlusTest(Param2);
			}
			
			// The row argument is required and is read next. PlusTest wraps both the row and the
			// column argument as 2-D arrays, so single values and arrays follow one path.
			object BtmRight = Discount.EvaluateNext(Wanted, DisplayText, AddingSnapshot);
			if (BtmRight is TFlxFormulaErrorValue) return BtmRight;

			object[,] Btmright = PlusTest(BtmRight);
			
			AzureADGraph TheRef;
			object[,] Data;
			// The first argument is read last. TestDistinctDZ yields either reference areas in
			// TheRef or a literal array in Data. Any result other than 255 is the error to return.
			TFlxFormulaErrorValue Err = TParsedToken.TestDistinctDZ(Discount, Wanted, DisplayText, AddingSnapshot, out TheRef, out Data,
				TFlxFormulaErrorValue.ErrRef, true, true, true); //this allows refs and refareas. 
			if (Err != (TFlxFormulaErrorValue)255) return Err;

			// The result grid takes the larger height and width of the two index arrays. A
			// dimension of size 1 is reused for every row or column, while a longer mismatched one
			// runs out and yields #N/A. For example, a 3x1 row argument with a 1x2 column argument
			// gives a 3x2 grid, but 3x1 with 2x1 leaves the third row #N/A.
			int Rows = Math.Max(BtmRightRange.GetLength(0), Btmright.GetLength(0));
			int Cols = Math.Max(BtmRightRange.GetLength(1), Btmright.GetLength(1));

			// A single pair of indices is looked up directly with the last flag false, so zero or
			// negative indices keep their whole-row or whole-column meaning. In the grid case the
			// flag is true and such indices become 1.
			if (Rows == 1 && Cols == 1) return  BlockAndBail(Wanted, Friction, DisplayText, AddingSnapshot, CssRule, Data, Manifest, Btmright[0,0], BtmRightRange[0,0], TheRef, false);
			
			object[,] Res = new object[Rows, Cols];
			for (int r = 0; r < Rows; r++) for (int c = 0; c < Cols; c++)
				{
					int r1 = Btmright.GetLength(0) == 1 ? 0:r;
					int c1 = Btmright.GetLength(1) == 1 ? 0: c;
					int r2 = BtmRightRange.GetLength(0) == 1 ? 0:r;
					int c2 = BtmRightRange.GetLength(1) == 1 ? 0: c;

					if (r1 >= Btmright.GetLength(0) || c1 >= Btmright.GetLength(1) || r2 >= BtmRightRange.GetLength(0) || c2 >= BtmRightRange.GetLength(1))
						Res[r,c] = TFlxFormulaErrorValue.ErrNA;
					else 
						Res[r,c] = BlockAndBail(Wanted, Friction, DisplayText, AddingSnapshot, CssRule, Data, Manifest, Btmright[r1,c1], BtmRightRange[r2, c2], TheRef, true);
				}
			return TParsedToken.SetFullName(Res);		
		}

		/// <summary>
		/// Wraps a scalar in a 1x1 array and passes arrays through unchanged, so callers can always
		/// index with [r, c].
		/// </summary>
		private object[,] PlusTest(object BtmRightPoint)
		{
            object[,] RefArr = BtmRightPoint as object[,];
            if (RefArr == null) { RefArr = new object[1, 1]; RefArr[0, 0] = BtmRightPoint; }
			return RefArr;
		}

		[return: Alias("TFormulaValue")]
        private object BlockAndBail(TFormulaCellContext IsAttribute, TRangeAggregator CustomType, TEvalState VerifiedEmail,
            TEvaluationId ShortcutKey, bool CaretOffset, object[,] ExitKindToken, int Manifest, object CastTypeToken, object SitePrecedence,
            AzureADGraph SeatName, bool AllNames)
		{
			int lastCol;
			// lastCol is filled from the row argument and firstCol from the column argument. An
			// omitted argument leaves -1, and an error value stops the lookup.
			TFlxFormulaErrorValue err = LoadIcon(CastTypeToken, out lastCol);
			if (err != (TFlxFormulaErrorValue)255) return err;
			int firstCol;
			err = LoadIcon(SitePrecedence, out firstCol);
			if (err != (TFlxFormulaErrorValue)255) return err;

			// c1eq is true when no column argument was written at all. A lone index can then run
			// along a single-row array or range.
			bool c1eq = FArgCount < 3;
            if (AllNames)
            {
                if (lastCol <= 0) lastCol = 1;
                if (firstCol <= 0) firstCol = 1;
            }

			if (ExitKindToken != null)
			{
				// A literal array has only one area and cannot be returned as a reference, so any
				// other area number, or reference mode, gives #REF!.
				if (Manifest != 1 || CaretOffset) return TFlxFormulaErrorValue.ErrRef;
				if (c1eq || (AllNames && firstCol < 0))
				{
					// When only a row number is given, the array's shape decides its meaning. On a
					// single-row array it selects a column, so index 2 on {1,2,3} picks 2. On an
					// array with several rows and columns it selects a whole row (column 0), or
					// the first column in grid mode. On a single-column array it selects that row
					// of the one column.
					if (ExitKindToken.GetLength(1) != 1) 
					{
						if (ExitKindToken.GetLength(0) == 1)
						{
							firstCol = lastCol;
							lastCol = 1;
						}
						else
							firstCol = AllNames?1:0;
					}
					else firstCol = 1;
				}

				// From here on, 0 means a whole row or column. Both 0 returns the array itself,
				// row 0 returns one column and column 0 returns one row, each checked against the
				// array's bounds.
				if (lastCol < 0) lastCol = 0;
				if (firstCol < 0) firstCol = 0;

				if (lastCol == 0) 
				{
					if (firstCol == 0) return ExitKindToken;
					return UrlRegex(ExitKindToken, firstCol);
				}
				if (firstCol == 0)  
					return InternalLog(ExitKindToken, lastCol);

                if (lastCol > ExitKindToken.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;
                if (firstCol > ExitKindToken.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;
                return  ExitKindToken[lastCol - 1, firstCol - 1];
			}
			
			// Area numbers run from 1 to EndCharacters and are stored in reverse order, so with
			// three areas, area 1 is at index 2.
			if (Manifest < 1 || Manifest > SeatName.EndCharacters) return TFlxFormulaErrorValue.ErrRef;

			Manifest = SeatName.EndCharacters - Manifest;
			TCellRef TopLeft = SeatName[Manifest][0];
			TCellRef BottomRight = SeatName[Manifest][1];

			// The chosen area must have both corners in the same Defaulto and on the same sheet.
			if (TopLeft.Defaulto != BottomRight.Defaulto || TopLeft.FireMethod != BottomRight.FireMethod) return TFlxFormulaErrorValue.ErrRef;

            // With no column argument, an area wider than one column must be one row high and the
            // index becomes its column, so 2 on B1:D1 gives C1. A taller area, or a negative
            // index, gives #REF!. A single-column area treats the index as a row with column 1.
            if (c1eq)
            {
                if (TopLeft.Scrollable != BottomRight.Scrollable)
                {
                    if (TopLeft.GetterRole != BottomRight.GetterRole || lastCol < 0) return TFlxFormulaErrorValue.ErrRef;
                    firstCol = lastCol;
                    lastCol = 1;
                }
                else
                    firstCol = 1;
            }

            if (lastCol < 0) lastCol = 0;
            // Indices are 1-based offsets from the top-left corner and may not exceed the area's
            // height and width. A non-positive index passes these checks and then means the whole
            // row or column.
            if (lastCol > BottomRight.GetterRole - TopLeft.GetterRole + 1) return TFlxFormulaErrorValue.ErrRef;
            if (firstCol > BottomRight.Scrollable - TopLeft.Scrollable + 1) return TFlxFormulaErrorValue.ErrRef;

			if (lastCol > 0 && firstCol > 0)
			{
				int r1 = TopLeft.GetterRole + lastCol - 1;
				int c1 = TopLeft.Scrollable + firstCol - 1;
				if (CaretOffset) return new TCellRef(TopLeft.Defaulto, TopLeft.FireMethod, r1, c1);
				return TopLeft.Defaulto.Adjust(TopLeft.FireMethod, r1, c1, -1, VerifiedEmail, ShortcutKey);
			}

			// With only one positive index, the corners are narrowed to that single row or column
			// of the area, so row 2 of B2:D5 becomes B3:D3.
			if (lastCol > 0)
			{
				int r2 = TopLeft.GetterRole + lastCol - 1;
				TopLeft.GetterRole = r2;
				BottomRight.GetterRole = r2;
			}

			if (firstCol > 0)
			{
				int r1 = TopLeft.Scrollable + firstCol -1;
				TopLeft.Scrollable = r1;
				BottomRight.Scrollable = r1;
			}

			// In reference mode the narrowed corners are returned. Otherwise the aggregator
			// receives ProgramStart, the sheet span and the row and column bounds to produce the
			// result.
			if (CaretOffset) return new TCellRef[] {TopLeft, BottomRight};

            return CustomType.OnFailed(IsAttribute, TopLeft.ProgramStart, TopLeft.FireMethod, BottomRight.FireMethod,
											  TopLeft.GetterRole, TopLeft.Scrollable, BottomRight.GetterRole, 
                                              BottomRight.Scrollable, VerifiedEmail, ShortcutKey);
		}

		private TFlxFormulaErrorValue LoadIcon(object TheProperty, out int NextPage)
		{
			NextPage = -1;
			// An omitted argument (SecurityBuffer) is not an error and leaves NextPage at -1.
			// Error values pass through, and other values are converted to an int by
			// ApplyInputType.
			if (TheProperty is SecurityBuffer) return (TFlxFormulaErrorValue)255;
			if (TheProperty is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)TheProperty;
			
			TFlxFormulaErrorValue err;
			if (!TParsedToken.ApplyInputType(TheProperty, out NextPage, out err)) return err;
			return (TFlxFormulaErrorValue)255;
		}


        /// <summary>
        /// Copies row IdentityInsert (1-based) of the array into a 1xN array. A row past the end
        /// gives #REF!.
        /// </summary>
        private object InternalLog(object[,] JobDataMap, int IdentityInsert)
		{
            if (IdentityInsert > JobDataMap.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;

			object[,] Res = new object[1, JobDataMap.GetLength(1)];
			for (int c = 0; c < Res.GetLength(1); c++)
				Res[0,c] = JobDataMap[IdentityInsert - 1, c];
		
			return Res;
		}

        /// <summary>
        /// Copies column UserHeaders (1-based) into an Nx1 array. A column past the end gives
        /// #REF!.
        /// </summary>
        private object UrlRegex(object[,] TextResource, int UserHeaders)
		{
            if (UserHeaders > TextResource.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;
		
			object[,] Res = new object[TextResource.GetLength(0), 1];
			for (int r = 0; r < Res.GetLength(0); r++)
				Res[r, 0] = TextResource[r, UserHeaders - 1];
		
			return Res;
		}
	}
	
}

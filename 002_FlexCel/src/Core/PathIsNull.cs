/*
 * Computes a rectangle shifted from a reference by a row and column offset, with an optional new
 * height and width. ListItems reads the arguments one after another with EvaluateNext and checks
 * every resulting edge against the sheet limits. It passes back the sheets, files and four edges
 * through out and ref parameters, and returns null on success or an error value. Evaluate turns
 * the rectangle into an array of cell values or a call on the range aggregator. ReadResolution
 * returns it as one or two ResolveResult corners.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core 
{
	#region Offset
	internal class PathIsNull: TFunctionToken
	{
        /// <summary>
        /// Sentinel that TParsedToken.Listen returns when it reports no error; any other value is
        /// handed back as the formula result.
        /// </summary>
        private const TFlxFormulaErrorValue NoErrorValue = (TFlxFormulaErrorValue)255;

        #region Constructors
        internal PathIsNull(int LineContent, TParsedTokenKind Clippy, TFunctionAndCache FormatProvider)
			: base(LineContent, Clippy, FormatProvider)
		{
        }

        /// <summary>
        /// Reads the arguments in this order: column count, row count, column offset, row offset,
        /// then the reference. On success it returns null with PreviousChar and Streams holding the
        /// first and last row, HasSetter and IsMacro the first and last column, CurrentPath and
        /// ServerHi the corners' FireMethod, and Allocation and Int64Property their Defaulto.
        /// </summary>
        private object ListItems(TParsedTokenList Subtract, TFormulaCellContext MemberContext, TEvalState AsLocalTime, TEvaluationId CaretDisplay, out ExcelFile Allocation, out ExcelFile Int64Property, ref int CurrentPath, ref int ServerHi, ref int PreviousChar, ref int HasSetter, ref int Streams, ref int IsMacro)
        {
            Allocation = null;
            Int64Property = null;
            TFlxFormulaErrorValue Err;

            // Column count, read only with more than four arguments; a Factory argument leaves it
            // 0, which keeps the reference's own width, while an explicit 0 gives ErrRef.
            int HiLeft = 0;	
			if (FArgCount > 4)
			{
                object Ele6 = Subtract.EvaluateNext(MemberContext, AsLocalTime, CaretDisplay);
				if (Ele6 is TFlxFormulaErrorValue) return Ele6;
                if (!(Ele6 is Factory))
                {
                    if (!TParsedToken.SpecTestSub(Ele6, out HiLeft, out Err)) return Err;
                    if (HiLeft == 0) return TFlxFormulaErrorValue.ErrRef;
                }
            }

            // Row count, with the same rules as the column count above.
            int LowLeft = 0;
			if (FArgCount > 3)
			{
                object Ele8 = Subtract.EvaluateNext(MemberContext, AsLocalTime, CaretDisplay);
				if (Ele8 is TFlxFormulaErrorValue) return Ele8;
                if (!(Ele8 is Factory))
                {
                    if (!TParsedToken.SpecTestSub(Ele8, out LowLeft, out Err)) return Err;
                    if (LowLeft == 0) return TFlxFormulaErrorValue.ErrRef;
                }
            }

            object oTopLeftRow = Subtract.EvaluateNext(MemberContext, AsLocalTime, CaretDisplay);
            if (oTopLeftRow is TFlxFormulaErrorValue) return oTopLeftRow;
            object[,] colRow = oTopLeftRow as object[,];
            // When the offset evaluates to a 2-D array only its top-left element is used; an empty
            // array goes to SpecTestSub unchanged.
            if (colRow != null && colRow.GetLength(0) > 0 && colRow.GetLength(1) > 0) oTopLeftRow = colRow[0, 0];

            // LeftTop is later added to the reference's Scrollable value, so it acts as the column
            // offset; TopRow is added to GetterRole and acts as the row offset.
            int LeftTop;
            if (!TParsedToken.SpecTestSub(oTopLeftRow, out LeftTop, out Err)) return Err;

            object oTopLeftCol = Subtract.EvaluateNext(MemberContext, AsLocalTime, CaretDisplay);
            if (oTopLeftCol is TFlxFormulaErrorValue) return oTopLeftCol;
            object[,] colCol = oTopLeftCol as object[,];
            if (colCol != null && colCol.GetLength(0) > 0 && colCol.GetLength(1) > 0) oTopLeftCol = colCol[0,0];

            int TopRow;
            if (!TParsedToken.SpecTestSub(oTopLeftCol, out TopRow, out Err)) return Err;

			// A negative width makes the range end at the offset column: column offset 5 and width
			// -3 become offset 3 and width 3, covering offset columns 3 to 5.
			if (HiLeft < 0) 
			{
                LeftTop = LeftTop + (HiLeft + 1);
                HiLeft = System.Math.Abs(HiLeft);
			}

			// A negative height works the same way, so the rows end at the offset row instead of
			// starting there.
			if (LowLeft < 0)
			{
                TopRow = TopRow + (LowLeft + 1);
				LowLeft = Math.Abs(LowLeft);
			}

            ResolveResult TopLeft = null;
			ResolveResult BottomRight = null;
            object[,] args2 = null;
			
			// The reference is read last, after all the numeric arguments; TopLeft and BottomRight
			// are its corners.
			Err = TParsedToken.Listen(Subtract, MemberContext, AsLocalTime, CaretDisplay, out TopLeft, out BottomRight, out args2, false);
			if (Err != NoErrorValue) return Err;

            // Each edge is a corner's GetterRole or Scrollable plus the offset, and must lie in 1
            // to Max_Rows + 1 or 1 to Max_Columns + 1, otherwise ErrRef.
            PreviousChar = TopLeft.GetterRole + TopRow;
			if (PreviousChar < 1 || PreviousChar > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrRef;

            HasSetter = TopLeft.Scrollable + LeftTop;
            if (HasSetter < 1 || HasSetter > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrRef;

            // Without an explicit height the bottom row keeps the reference's height; with one it
            // is counted from the new top row, so height 4 from row 10 ends at row 13.
            Streams = BottomRight.GetterRole + TopRow;
			if (LowLeft != 0) Streams = PreviousChar + LowLeft - 1;
			if (Streams < 1 || Streams > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrRef;

            IsMacro = BottomRight.Scrollable + LeftTop;
			if (HiLeft != 0) IsMacro = HasSetter + HiLeft - 1;
			if (IsMacro < 1 || IsMacro > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrRef;

            Allocation = TopLeft.Defaulto;
            Int64Property = BottomRight.Defaulto;

            // Only the corners' sheets and files are copied; the offsets never move them.
            CurrentPath = TopLeft.FireMethod;
            ServerHi = BottomRight.FireMethod;
            return null;
        }

        /// <summary>
        /// Returns ListItems' error if there is one, and ErrValue when the corners come from
        /// different files. It returns a cell array when CurrentSearch is set and the aggregator is
        /// not a ChainUrlParams, and otherwise the aggregator's OnFailed result.
        /// </summary>
        internal override object Evaluate(TParsedTokenList RawUrl, TFormulaCellContext WindowIsOpen, TRangeAggregator MarkerType, TEvalState CursorId, TEvaluationId JustAInt32)
		{
            ExcelFile OnlyCacheId, OnlyCacheId2;

            // The ref arguments line up as follows: ColFirst receives the first row, RowFirst the
            // first column, RowLast the last row and ColLast the last column.
            int IndexLower = 0, IndexHigher = 0, ColFirst = 0, ColLast = 0, RowFirst = 0, RowLast = 0;
            object res = ListItems(RawUrl, WindowIsOpen, CursorId, JustAInt32, out OnlyCacheId, out OnlyCacheId2, ref IndexLower, ref IndexHigher, ref ColFirst, ref RowFirst, ref RowLast, ref ColLast);
            if (res != null) return res;

            if (OnlyCacheId != OnlyCacheId2) return TFlxFormulaErrorValue.ErrValue;

            if (WindowIsOpen.CurrentSearch && !(MarkerType is ChainUrlParams))
			{
                // The array form needs both corners on one sheet; a range across sheets gives
                // ErrValue.
                if (IndexLower != IndexHigher) return TFlxFormulaErrorValue.ErrValue;
				TParsedToken.SendRunnerPage(ref IndexLower, ref IndexHigher, ref ColFirst, ref RowFirst, ref RowLast, ref ColLast);
				// Sized rows by columns: rows 2 to 4 and columns 3 to 4 give a 3 by 2 array, whose
				// entry [i, j] comes from row ColFirst + i and column RowFirst + j.
				object[,] ret = new object[RowLast - ColFirst + 1, ColLast - RowFirst + 1];
				for (int i = 0; i < ret.GetLength(0); i++)
				{
					for (int j = 0; j < ret.GetLength(1); j++)
					{
                        ret[i, j] = OnlyCacheId.Adjust(IndexLower, ColFirst + i, RowFirst + j, -1, CursorId, JustAInt32);
						// Checked after every cell read, so evaluation stops with ErrNA as soon as
						// StateDef is set.
						if (CursorId.StateDef)	return TFlxFormulaErrorValue.ErrNA;
					}
				}

                return TParsedToken.SetFullName(ret);
			}
			// The aggregator gets the context from XorOperator, set to the range's first sheet and
			// file.
			TFormulaCellContext ad = WindowIsOpen.XorOperator();
			ad.Sheet = IndexLower;
			ad.GetItemById(OnlyCacheId);
			return MarkerType.OnFailed(ad, "", IndexLower, IndexHigher, ColFirst, RowFirst, RowLast, ColLast, CursorId, JustAInt32);
        }

        /// <summary>
        /// Returns one ResolveResult when the range is a single cell in one file and sheet,
        /// otherwise an array holding the top-left and bottom-right corners.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList NavigateBack, TFormulaCellContext Product, TEvalState Employer, TEvaluationId UniversalTime)
        {
            ExcelFile OnlyCacheId, OnlyCacheId2;

            int IndexLower = 0, IndexHigher = 0, ColFirst = 0, ColLast = 0, RowFirst = 0, RowLast = 0;
			object res = ListItems(NavigateBack, Product, Employer, UniversalTime, out OnlyCacheId, out OnlyCacheId2, ref IndexLower, ref IndexHigher, ref ColFirst, ref RowFirst, ref RowLast, ref ColLast);
			if (res != null) return res;

			if (OnlyCacheId == OnlyCacheId2 && IndexLower == IndexHigher && ColFirst == RowLast && RowFirst == ColLast)
                return new ResolveResult(OnlyCacheId, IndexLower, ColFirst, RowFirst);
            return new ResolveResult[]{new ResolveResult(OnlyCacheId, IndexLower, ColFirst, RowFirst), new ResolveResult(OnlyCacheId2, IndexHigher, RowLast, ColLast)};
        }

        #endregion
    }
	#endregion
}

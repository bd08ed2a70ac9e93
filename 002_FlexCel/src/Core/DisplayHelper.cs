/*
 * Offsets a reference by rows and columns and optionally resizes it. TryCreateJoin reads and
 * checks the arguments and computes the target bounds. Evaluate turns those bounds into values,
 * and ReadResolution turns them into a reference. Both start from the same bounds.
 */
using System;

namespace FlexCel.Core
{
	internal class DisplayHelper: TFunctionToken
	{
		internal DisplayHelper(int n, TParsedTokenKind m, TFunctionAndCache au): base(n, m, au)
		{
		}

		/// <summary>
		/// Arguments are read last-first: width, then height, then the column offset, the row
		/// offset and finally the reference. Width and height stay 0 when absent, which keeps the
		/// reference's own size. Returns null on success or the error to report.
		/// </summary>
		private object TryCreateJoin(TParsedTokenList fmt, TFormulaCellContext ch, TEvalState r, TEvaluationId f, out ExcelFile excel1, out ExcelFile excel2, ref int sheet1, ref int sheet2,
            ref int startRow, ref int startCol, ref int endRow, ref int endCol)
		{
			excel1 = null;
			
			excel2 = null;

			TFlxFormulaErrorValue errValue;
			
			//Test width argument
			int width = 0;
			if (FArgCount > 4) //Missing argument is valid.
			{
				object val = fmt.EvaluateNext(ch, r, f);
				if (val is TFlxFormulaErrorValue)
					return val;

				if (!(val is TMissingArg))
				{
					if (!TParsedToken.SpecTestSub(val, out width, out errValue))
						return errValue;
					// A width explicitly given as zero is #REF!, unlike an omitted width.
					if (width == 0)
						return TFlxFormulaErrorValue.ErrRef;
				}
			}

			//Test height argument
			int height = 0;
			if (FArgCount > 3)  //Missing argument is valid .
			{
				object val = fmt.EvaluateNext(ch, r, f);
				if (val is TFlxFormulaErrorValue) 
					return val;

				if (!(val is TMissingArg))
				{
					if (!TParsedToken.SpecTestSub(val, out height, out errValue))
						return errValue;
					if (height == 0)
						return TFlxFormulaErrorValue.ErrRef;
				}
			}

			//Test cols
			object val3 = fmt.EvaluateNext(ch, r, f);
			if (val3 is TFlxFormulaErrorValue) return val3;
			object[,] args3 = val3 as object[,];
			// An array offset uses its top-left element.
			if (args3 != null && args3.GetLength(0) > 0 && args3.GetLength(1) > 0)
				val3 = args3[0,0];

			int addrCol;
			if (!TParsedToken.SpecTestSub(val3, out addrCol, out errValue))
				return errValue;

			//Test rows
			val3 = fmt.EvaluateNext(ch, r, f);
			if (val3 is TFlxFormulaErrorValue) 
				return val3;
			args3 = val3 as object[,];
			if (args3 != null && args3.GetLength(0) > 0 && args3.GetLength(1) > 0)
				val3 = args3[0,0];
			int addrRow;
			if (!TParsedToken.SpecTestSub(val3, out addrRow, out errValue))
				return errValue;
			
			if (width < 0)
			{
				// A negative width extends leftwards from the offset column. With a column offset
				// of 5 and a width of -3, the offset becomes 3 and the width 3.
				addrCol = addrCol + width + 1;
				width = Math.Abs(width);
			}

			if (height < 0)
			{
				addrRow = addrRow + height + 1;
				height = Math.Abs(height);
			}

			//Test address.
            
			TCellRef addr1 = null;
			TCellRef addr2 = null;
			object[,] ranges = null;
			
			TFlxFormulaErrorValue err = TParsedToken.Listen(fmt, ch, r, f, out addr1, out addr2, out ranges, false);
			if (err != TFlxFormulaErrorValue.ErrNone) return err;

			// The start is the first corner plus the offsets. It must lie within 1..Max+1 or the
			// result is #REF!.
			startRow = addr1.GetterRole + addrRow;
			if (startRow < 1 || startRow > (FlxConsts.Max_Rows + 1))
				return TFlxFormulaErrorValue.ErrRef;
			
			startCol = addr1.Scrollable + addrCol;
			if (startCol < 1 || startCol > (FlxConsts.Max_Columns + 1))
				return TFlxFormulaErrorValue.ErrRef;

			// Without a size, the end is the second corner shifted by the same offsets. With a
			// size, it is start + size - 1. For example, B2:C3 shifted 1 row and 2 columns becomes
			// D3:E4.
			endRow = addr2.GetterRole + addrRow;
			if (height != 0)
				endRow = startRow + height - 1;

			if (endRow < 1 || endRow > (FlxConsts.Max_Rows + 1))
				return TFlxFormulaErrorValue.ErrRef;

			endCol = addr2.Scrollable + addrCol;
			if (width != 0)
				endCol = startCol + width - 1;

			if (endCol < 1 || endCol > (FlxConsts.Max_Columns + 1))
				return TFlxFormulaErrorValue.ErrRef;

			excel1 = addr1.Defaulto;
			excel2 = addr2.Defaulto;
			sheet1 = addr1.FireMethod;
			sheet2 = addr2.FireMethod;					
			return null;
			
		}

		internal override object Evaluate(TParsedTokenList fmt, TFormulaCellContext ch, TRangeAggregator vp, TEvalState r, TEvaluationId f)
		{
			ExcelFile excel1, excel2;
			int sheet1 = 0, sheet2 = 0;
           
			int startRow = 0, startCol = 0, endRow = 0, endCol = 0;
			object err = TryCreateJoin(fmt, ch, r, f, out excel1, out excel2, ref sheet1, ref sheet2, ref startRow, ref startCol, ref endRow, ref endCol);
			if (err != null) return err;
			// A target range that spans two workbooks cannot be evaluated and gives #VALUE!.
			if (excel1 != excel2) return TFlxFormulaErrorValue.ErrValue;

			// On this path the cells are read into an array, which requires a single sheet.
			if (ch.CurrentSearch && !(vp is PositionMode))
			{
				if (sheet1 != sheet2)
					return TFlxFormulaErrorValue.ErrValue;
				
				TParsedToken.SendRunnerPage(ref sheet1, ref sheet2, ref startRow, ref startCol, ref endRow, ref endCol);

                object[,] ret = new object[endRow - startRow + 1, endCol - startCol + 1];
				for (int i = 0; i < ret.GetLength(0); i++)
				{
					for (int j = 0; j < ret.GetLength(1); j++)
					{
						ret[i,j] = excel1.Adjust(sheet1, startRow + i, startCol + j, -1, r, f);
						// If evaluation state flags StateDef after a read, the whole result is
						// #N/A.
						if (r.StateDef) return TFlxFormulaErrorValue.ErrNA;
					}
				}
                return TParsedToken.SetFullName(ret);
			}
			else
			{
				// Otherwise a copy of the context, pointed at the target workbook and sheet, is
				// handed to the aggregator together with the computed bounds.
				TFormulaCellContext ch2 = ch.XorOperator();
				ch2.Sheet = sheet1;
				ch2.GetItemById(excel1);
				return vp.OnFailed(ch2, "", sheet1, sheet2, startRow, startCol, endRow, endCol, r, f);
			}
		}

		internal override object ReadResolution(TParsedTokenList fmt, TFormulaCellContext ch, TEvalState r, TEvaluationId f)
		{
			ExcelFile excel1, excel2;
			int sheet1 = 0, sheet2 = 0;
           
			int startRow = 0, startCol = 0, endRow = 0, endCol = 0;
			object err = TryCreateJoin(fmt, ch, r, f, out excel1, out excel2, ref sheet1, ref sheet2, ref startRow, ref startCol, ref endRow, ref endCol);
			if (err != null) return err;

			// A single cell on one sheet becomes one TCellRef. Any larger span becomes a
			// two-corner pair.
			if (excel1 == excel2 && sheet1 == sheet2 && startCol == endCol && startRow == endRow)
				return new TCellRef(excel1, sheet1, startRow, startCol);
			else
				return new TCellRef[]{new TCellRef(excel1, sheet1, startRow, startCol), new TCellRef(excel2, sheet2, endRow, endCol)};
		}
	}
}

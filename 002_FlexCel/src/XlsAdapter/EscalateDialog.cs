/*
 * Walks a parsed formula token by token and hands each token, by its kind, to an abstract handler
 * that a subclass supplies. SearchType resets the list with CalculateTotal, reads tokens with
 * ExecuteHandler until TestVersion12 reports the end, and passes the caller's reverse flag to the
 * cell and range handlers. For references that carry a sheet, LocalListener first computes the
 * flag that replaces reverse. Two static helpers move a row index by a copy or delete offset and
 * throw when the move would split an array formula or leave the sheet.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal abstract class EscalateDialog
	{
		protected abstract void LocalListener(FlexCel.Core.TParsedToken t1, out bool minus);
		protected abstract void GetRelease(FlexCel.Core.NullableValues ptgParen);
		protected abstract void Substitute6(FlexCel.Core.Authorize ptgErr);
		protected abstract void StartNewNode(FlexCel.Core.AsyncAction ptg);
		protected abstract void ToDictionary(FlexCel.Core.PropertyGetter t4, bool reverse);
		protected abstract void AskListType(FlexCel.Core.JsonSerializer ptgUnary, bool reverse);
		protected abstract void TestInstances(TParsedTokenList source, FlexCel.Core.SspiPackage ptgBinOp, bool reverse);
		protected abstract void GenerateDocker(FlexCel.Core.MockDbFactory ptgStr);
		protected abstract void PlusEq(FlexCel.Core.WeatherInfo ptgAttr);

		internal void SearchType(TWorkbookGlobals isBinOpFunction, TParsedTokenList source, bool reverse)
		{
			source.CalculateTotal();
			// Direct casts below need the token to be of the cast type for its kind;
			// WhatIfTableCell uses "as", so a token of another type is skipped instead.
			while (!source.TestVersion12())
			{
				FlexCel.Core.TParsedToken t1 = source.ExecuteHandler();
				switch (t1.CacheManager)
				{
					case FlexCel.Core.TParsedTokenKind.SharedFormulaLink: PlusEq((FlexCel.Core.WeatherInfo)t1); break;
					case FlexCel.Core.TParsedTokenKind.WhatIfTableCell:
						FlexCel.Core.MockDbFactory ptgStr = t1 as FlexCel.Core.MockDbFactory;
						if (ptgStr != null) GenerateDocker(ptgStr);
						break;
					case FlexCel.Core.TParsedTokenKind.Name: GetRelease((FlexCel.Core.NullableValues)t1); break;
					case FlexCel.Core.TParsedTokenKind.CellReference:
					case FlexCel.Core.TParsedTokenKind.InvalidCellReference:
					case FlexCel.Core.TParsedTokenKind.RelativeCellReference: ToDictionary((FlexCel.Core.PropertyGetter)t1, reverse); break;
					case FlexCel.Core.TParsedTokenKind.RangeReference:
					case FlexCel.Core.TParsedTokenKind.InvalidRangeReference:
					case FlexCel.Core.TParsedTokenKind.RelativeRangeReference: AskListType((FlexCel.Core.JsonSerializer)t1, reverse); break;
					case FlexCel.Core.TParsedTokenKind.SubExprArea: TestInstances(source, (FlexCel.Core.SspiPackage)t1, reverse); break;
					case FlexCel.Core.TParsedTokenKind.ExternalName: Substitute6((FlexCel.Core.Authorize)t1); break;
					case FlexCel.Core.TParsedTokenKind.CellReference3d:
					// For 3d references the flag from LocalListener, not the caller's reverse,
					// goes to ToDictionary; AskListType does the same in the next case.
					case FlexCel.Core.TParsedTokenKind.InvalidCellReference3d: bool minus; LocalListener(t1, out minus); ToDictionary((NoopPublisher)t1, minus); break;
					case FlexCel.Core.TParsedTokenKind.RangeReference3d:
					case FlexCel.Core.TParsedTokenKind.InvalidRangeReference3d: bool minus2; LocalListener(t1, out minus2); AskListType((FlexCel.Core.TheBuildMethod)t1, minus2); break;
					case FlexCel.Core.TParsedTokenKind.Func:
                    case FlexCel.Core.TParsedTokenKind.FuncVar:
						FlexCel.Core.TFunctionToken avt = t1 as FlexCel.Core.TFunctionToken;
						if (avt != null)
						{
							FlexCel.Core.TBuiltInFunctionDef tuple = avt.Substitute2();
							// Only function definitions whose Height is true are reported to the
							// workbook names, keyed by IsEventBus.
							if (tuple.Height) isBinOpFunction.Names.EvaluateAsInt(tuple.IsEventBus, -1, true);
						}
						break;
					case FlexCel.Core.TParsedTokenKind.TableReference: StartNewNode((FlexCel.Core.AsyncAction)t1); break;
				}
			}
		}

		/// <summary>
		/// Moves row i by rowCopyCount in place, working in long so the addition cannot overflow
		/// int before the range check. Example: beforeRow 10 and rowCopyCount -3 delete rows 10 to
		/// 12; with isChangingFormulas, i = 11 throws, while i = 15 becomes 12.
		/// </summary>
		protected static void Licensing(ref int i, int beforeRow, int rowCopyCount, int maxRow, bool isChangingFormulas)
		{
			long newRow = i;

			// A negative rowCopyCount is a delete; a row inside the deleted band [beforeRow,
			// beforeRow - rowCopyCount) cannot be moved.
			if (isChangingFormulas && rowCopyCount < 0 && beforeRow >= 0 && newRow >= beforeRow &&
				newRow < checked(beforeRow - rowCopyCount)
				)
			{
				XlsMessages.ThrowException(XlsErr.ErrCantMovePartOfArrayFormula);
				return;
			}

			newRow = checked(newRow + rowCopyCount);
			// The shifted row must stay within 0..maxRow, or the same error is raised.
			if (newRow < 0 || newRow > maxRow)
			{
				XlsMessages.ThrowException(XlsErr.ErrCantMovePartOfArrayFormula);
				return;
			}
			i = checked((int)newRow);
		}


        /// <summary>
        /// Returns the new value of r and may update s in place. When pasting, a negative
        /// rangeCount leaves r untouched. When not pasting, only a cut changes anything:
        /// GetIntensity on writerFactory adjusts s, and that s is returned.
        /// </summary>
        protected static int SwitchMode7(CastExpression writerFactory, ref int s, int r, int rangeStart, int i, int rangeCount, bool paste, bool isCut, bool isInsert, int maxSheetRowMinus1, bool isChangingFormulas)
        {
            if (paste)
            {
                if (rangeCount < 0)
                    return r;

                // s is the offset from the first cell rangeCount, r the place it refers to: a place
                // inside the deleted band rangeStart..rangeStart-i-1 triggers DeleteAsync on
                // writerFactory, wherever the first cell is, unless that cell is deleted too (the
                // offset then holds for the cells left).
                if (isCut && isChangingFormulas && rangeStart >= 0 && r >= rangeStart && r < checked(rangeStart - i) && !(isInsert && rangeCount < checked(rangeStart - i)))
                {
                    writerFactory.DeleteAsync();
                }

                // Only when exactly one of cut and insert is set: s moves by -i on insert or +i on
                // cut. Each result goes through StoreTrigger with maxSheetRowMinus1, and r is
                // rebuilt as rangeCount plus the new s.
                if (isCut ^ isInsert)
                {
                    int inc = (isInsert) ? checked(0 - i) : i;
                    int s1 = FlexCel.Core.CastExpression.StoreTrigger(checked(s + inc), maxSheetRowMinus1);
                    s = s1;

                    r = FlexCel.Core.CastExpression.StoreTrigger(checked(rangeCount + s1), maxSheetRowMinus1);
                }

                return r;
            }
            else
            {
                if (isCut)
                {
                    writerFactory.GetIntensity(ref s, rangeStart, i, maxSheetRowMinus1, isChangingFormulas);
                    return s;
                }
            }
            return r;
        }

	}
}

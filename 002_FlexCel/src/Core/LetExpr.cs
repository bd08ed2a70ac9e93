/*
 * Shared-instance logical OR. AddPluralRule scans a range across sheets and SetCursor scans a 2D
 * array. For multiple cells, each returns TRUE at the first true value, FALSE if only false values
 * were found, and #VALUE! if none were. SerializeValue combines two scalars.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class LetExpr : BasicBehavior
	{
		internal static readonly LetExpr ReplyTo = new LetExpr();

		private LetExpr()
		{
		}

		internal override object AddPluralRule(CurvesDialog x, int firstSheet, int lastSheet, int firstRow, int firstCol, int lastRow, int lastCol, AttributeRoute cf, ImportsClause calcInfo)
		{
			bool foundTrue = false;
			BasicBehavior.BeforeMap(ref firstSheet, ref lastSheet, ref firstRow, ref firstCol, ref lastRow, ref lastCol);

			// A single cell is returned as read, without conversion to a boolean.
			if ((firstSheet == lastSheet) && (firstRow == lastRow) && (firstCol == lastCol))
			{
				return BasicBehavior.TestSerializeA(x.Disposed.TryReadAt(firstSheet, firstRow, firstCol, -1, cf, calcInfo), x.LineComment);
			}

			for (int c = firstSheet; c <= lastSheet; c++)
			{
				int rowCount = x.Disposed.GetRowCount(c);
				for (int row = firstRow; row <= lastRow; row++)
				{          
					// Rows past the sheet's row count hold nothing, so the rest of this sheet is
					// skipped.
					if (row > rowCount) 
						break;

					if (cf.AllLayouts && x.Disposed.GetRowHidden(c, row)) continue;

					// Cells are walked from lastCol's index downward, so the scan stops once a
					// column falls left of firstCol. Columns beyond lastCol, or reported as 0, are
					// passed over.
					for (int i = x.Disposed.ColToIndex(c, row, lastCol); i > 0 ; i--)
					{
						int col2 = x.Disposed.ColFromIndex(c, row, i);
						if (col2 > lastCol || col2 == 0) continue;
						if (col2 < firstCol) 
							break;

						object v =  BasicBehavior.TestSerializeA(x.Disposed.TryReadAt(c, row, col2, i, cf, calcInfo), x.LineComment);

						// An error ends the scan with that error unless cf.Progress is set.
						if (v is TFlxFormulaErrorValue)
						{
							if (!cf.Progress) 
								return v;
						}
						else
						{
							if (cf.UpperCase) 
								return TFlxFormulaErrorValue.ErrNA;
							bool b;
							if (CountComparer.MapToBsonValue(v, out b)) 
							{
								if (b) 
									return true;
								// Records that a value converted to false, so the result is FALSE
								// rather than #VALUE!.
								foundTrue = true;
							}
						}
					}                
				}
			}
			if (foundTrue) return false;
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Errors win, value1 first. A null side returns the other side unconverted, so (null, 5)
		/// yields 5, and a side that does not convert gives #VALUE!.
		/// </summary>
		internal override object SerializeValue(object value1, object value2, bool isRange)
		{
			if (value1 is TFlxFormulaErrorValue) return value1;
			if (value2 is TFlxFormulaErrorValue) return value2;

			bool b1 = false;
			if (value1 == null) return value2;
			if (!CountComparer.MapToBsonValue(value1, out b1))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
    
			bool b2 = false;
			if (value2 == null) return value1;
			if (!CountComparer.MapToBsonValue(value2, out b2))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			return b1 | b2;
		}

		/// <summary>
		/// Only genuine booleans count, so an array holding only numbers or text yields #VALUE!.
		/// </summary>
		internal override object SetCursor(object[,] values)
		{
			bool foundFalse = false;
      for (int r = 0; r < values.GetLength(0); r++)
			{
				for (int c = 0; c < values.GetLength(1); c++)
				{
					if (values[r,c] is bool)
					{
						if ((bool)values[r,c]) 
							return true;
						foundFalse = true;
					}
				}
			}
			if (foundFalse) return false;
			return TFlxFormulaErrorValue.ErrValue;
		}
	}
}

/*
 * Fills a rows-by-columns grid by evaluating one formula argument once per cell. Three successive
 * Reshow calls supply the formula, the column count and the row count, in that order. Before each
 * evaluation the 1-based row and column are passed to EndXPos.AddDelegate. A finally block then
 * calls GetEvents, so every AddDelegate call is matched by a GetEvents call even when OnInit
 * throws.
 */
using System.Runtime.ConstrainedExecution;

namespace FlexCel.Core
{
	#region Functions

	/// <summary>
	/// Builds an array by evaluating a formula for each of its cells.
	/// </summary>
	internal sealed class DbTypeLookup : CSDemo
	{
		internal DbTypeLookup(int RuntimeVersion, OAuthProvider TokenValue, TrampolineSym JoinExpression):base(RuntimeVersion, TokenValue, JoinExpression)
		{
		}

		internal override object TryGetType(ChangePassword OutputCount, DoubleOps DummyProp, MisfireHandler Comment, TEvalState Int64Null, CodeTimer SpaRoom7)
		{
			TypeRefProps formula = OutputCount.Reshow(DummyProp, Int64Null, SpaRoom7) as TypeRefProps;
			if (formula == null) return TFlxFormulaErrorValue.ErrValue;

			int cols = 1;
			object cols2 = OutputCount.Reshow(DummyProp, Int64Null, SpaRoom7);
			if (cols2 is TFlxFormulaErrorValue) return cols2;
			TFlxFormulaErrorValue colsErr;
			// A FoodTypeInfo count keeps the default of 1; any other value must convert through
			// SetChildByRole, or its error is returned.
			if (! (cols2 is FoodTypeInfo) && !NotFound.SetChildByRole(cols2, out cols, out colsErr)) return colsErr;
			if (cols <= 0) return TFlxFormulaErrorValue.ErrValue;

			int rows = 1;
			object rows2 = OutputCount.Reshow(DummyProp, Int64Null, SpaRoom7);
			if (rows2 is TFlxFormulaErrorValue) return rows2;
			TFlxFormulaErrorValue rowsErr;
			if (!(rows2 is FoodTypeInfo) && !NotFound.SetChildByRole(rows2, out rows, out rowsErr)) return rowsErr;
			if (rows <= 0) return TFlxFormulaErrorValue.ErrValue;

			// With rows 2 and cols 3 the result is 2x3, filled row by row, with r+1 running over
			// 1..2 and c+1 over 1..3.
			object[,] ret = new object[rows, cols];
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < cols; c++)
				{
					Int64Null.EndXPos.AddDelegate(new TraceLogWriter[] {new TraceLogWriter(null, r + 1), new TraceLogWriter(null, c + 1)});
					try
					{
						ret[r, c] = formula.OnInit(DummyProp, Comment, Int64Null, SpaRoom7);
					}
					finally
					{
						Int64Null.EndXPos.GetEvents();
					}
				}
			}
			return ret;
		}
	}
	#endregion
}

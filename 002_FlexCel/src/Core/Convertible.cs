/*
 * Abstract base for argument-counting formulas, with static helpers for aggregation and
 * paired-array statistics. FindColumn pops count arguments into one MemberExpr accumulator.
 * OnUpdate finds the means of two arrays over cells where both hold numbers. EscapesSpaces and
 * MakeTreeNode take such means and sum deviation products and squared deviations over the same
 * pairing.
 */
namespace FlexCel.Core
{
	internal abstract class Convertible : ViewModel1
	{
		internal Convertible(int argCount, FirstEnum argMap, ButtonEvents events)
			: base(argCount, argMap, events)
		{
		}

		/// <summary>
		/// Stops at the first error and flags it through Length and NewBsonInt64. A 2D array is
		/// first reduced by b.SetCursor, and a MemberExpr result is merged by adding its
		/// MovedToPath and RBrace. Anything still not a double after conversion gives #VALUE!.
		/// </summary>
		internal static MemberExpr FindColumn(int count, ThingOne mathStack, CurvesDialog x, BasicBehavior b, AttributeRoute cf, ImportsClause calcInfo, bool advanced)
		{
			MemberExpr cds = new MemberExpr(0, 0);
			for (int i = 0; i < count; i++)
			{
				object o = mathStack.TryDequeue(x, b, cf, calcInfo);

				if (o is TFlxFormulaErrorValue)
				{
					cds.Length = true;
					cds.NewBsonInt64 = (TFlxFormulaErrorValue)o;
					return cds;
				}

				object[,] arr = o as object[,];
				if (arr != null) o = b.SetCursor(arr);

				MemberExpr other = o as MemberExpr;
				if (other != null)
				{
					cds.MovedToPath += other.MovedToPath;
					cds.RBrace += other.RBrace;
				}
				else
				{
					o = CountComparer.Remove1(o, x.LineComment);
					// Booleans become 1.0 or 0.0 so they reach MinAggregate as numbers.
					if (o is bool) {if ((bool)o) o = 1.0; else o = 0.0;}
					if (o is double)
					{
						b.MinAggregate(cds, (double)o);
					}
					else
					{
						cds.Length = true;
						cds.NewBsonInt64 = TFlxFormulaErrorValue.ErrValue;
						return cds;
					}
				}
			}
			return cds;
		}

		internal static object EscapesSpaces(object[,] values1, object[,] values2, double mean1, double mean2, int indexY1, int indexY2, int indexX1, int indexX2)
		{
			// Arrays whose chosen dimensions differ give #N/A before any summing.
			if (values1.GetLength(indexY1) != values2.GetLength(indexY2) || values1.GetLength(indexX1) != values2.GetLength(indexX2)) return TFlxFormulaErrorValue.ErrNA;
			double result = 0.0;
			// values2 has its own cursor running backwards in row-major order, so cells pair by
			// flat position, not by shape: values1 3x1 against values2 1x3 pairs values1[2,0] with
			// values2[0,2], then [1,0] with [0,1].
			int x = values2.GetLength(1) - 1;
			int yy = values2.GetLength(0) - 1;
			int xLen = values2.GetLength(1);
			for (int i = values1.GetLength(indexY1) - 1; i >= 0; i--)
			{
				for (int j = values1.GetLength(indexX1) - 1; j >= 0; j--)
				{
					// A pair with a non-double side is skipped, but the cursor below still
					// advances so later pairs stay aligned.
					if (values1[i, j] is double && values2[yy, x] is double)
					{
						result += ((double)values1[i, j] - mean1) * ((double)values2[yy, x] - mean2);
					}
					x--;
					if (x < 0)
					{
						x = xLen - 1;
						yy--;
					}
				}
			}
			return result;                                       
		}

		/// <summary>
		/// On success returns null, with sumY and sumX holding the means and countX the pair count:
		/// pairs (1,4), (3,"a"), (5,8) give countX 2, sumY 3, sumX 6.
		/// </summary>
		internal static object OnUpdate(object[,] values, object[,] sums, out double countX, out double sumY, out double sumX, int indexY1, int indexY2, int indexX1, int indexX2)
		{
			countX = 0.0;
			sumY = 0.0;
			sumX = 0.0;
			if (values.GetLength(indexY1) != sums.GetLength(indexY2) || values.GetLength(indexX1) != sums.GetLength(indexX2)) return TFlxFormulaErrorValue.ErrNA;
			int x = sums.GetLength(1) - 1;
			int yy = sums.GetLength(0) - 1;
			int xLen = sums.GetLength(1);
			for (int i = values.GetLength(indexY1) - 1; i >= 0; i--)
			{
				for (int j = values.GetLength(indexX1) - 1; j >= 0; j--)
				{
					if (values[i, j] is double && sums[yy, x] is double)
					{
						sumY += (double)values[i, j];
						sumX += (double)sums[yy, x];
						countX += 1.0;
					}
					x--;
					if (x < 0)
					{
						x = xLen - 1;
						yy--;
					}
				}
			}
			// With no numeric pair there is no mean, so #DIV/0! is returned and all three outputs
			// stay 0.
			if (countX <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			sumY /= countX;
			sumX /= countX;
			return null;                        
		}

		/// <summary>
		/// Sums squared deviations from mean1 and mean2 over the same double-only pairing; returns
		/// null on success.
		/// </summary>
		internal static object MakeTreeNode(object[,] values1, object[,] values2, double mean1, double mean2, out double sq1, out double sq2, int indexY1, int indexY2, int indexX1, int indexX2)
		{
			sq1 = 0.0;
			sq2 = 0.0;
			if (values1.GetLength(indexY1) != values2.GetLength(indexY2) || values1.GetLength(indexX1) != values2.GetLength(indexX2)) return TFlxFormulaErrorValue.ErrNA;
			int x = values2.GetLength(1) - 1;
			int yy = values2.GetLength(0) - 1;
			int xLen = values2.GetLength(1);
			for (int i = values1.GetLength(indexY1) - 1; i >= 0; i--)
			{
				for (int j = values1.GetLength(indexX1) - 1; j >= 0; j--)
				{
					if (values1[i, j] is double && values2[yy, x] is double)
					{
						double v1 = ((double)values1[i, j] - mean1);
						sq1 += v1 * v1;
						double v2 = ((double)values2[yy, x] - mean2);
						sq2 += v2 * v2;
					}
					x--;
					if (x < 0)
					{
						x = xLen - 1;
						yy--;
					}
				}
			}
			return null;                       
		}
	}
}

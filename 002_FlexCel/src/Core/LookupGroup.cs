/*
 * Aggregates numbers against a fixed threshold, tracking four things: how many numbers were seen,
 * how many were strictly below the threshold, the largest value at or below it, and the smallest
 * value at or above it. OnFailed walks a cell range and Recall walks an array, and both pass each
 * number to GetPopDelta. BlobEquals merges two partial SlowStream results into the first one.
 */
namespace FlexCel.Core
{

	#region LookupGroup
	internal class LookupGroup: TRangeAggregator
	{
		/// <summary>
		/// Threshold that every aggregated number is compared against.
		/// </summary>
		private readonly double BytesToSkip;

		internal LookupGroup(double OtherIds)
		{
			BytesToSkip = OtherIds;
		}

		internal override object OnFailed(TFormulaCellContext IsGeneral, string DisplayName, int DefaultTitle, int BundleState, int TomorrowLower, int Millisecond, int Claims, int EntireSurface, TEvalState QueryTimeout, TEvaluationId HasLayoutInfo)
		{
			// Adjusts all six bounds by reference before they are used as loop limits below.
			SendRunnerPage(ref DefaultTitle, ref BundleState, ref TomorrowLower, ref Millisecond, ref Claims, ref EntireSurface);

			SlowStream Result = new SlowStream();

			for (int col = DefaultTitle; col <= BundleState; col++)
			{
				int RowCount = IsGeneral.Workbook.GetRowCount(col);
				for (int r = TomorrowLower; r <= Claims; r++)
				{
					// Rows beyond the row count for this outer index hold no cells, so the row
					// loop stops here.
					if (r > RowCount) break;
					if (QueryTimeout.PrevLineStart && IsGeneral.Workbook.GetRowHidden(col, r)) continue;

						// Walks stored cell indices downward from the one for the right bound, so
						// columns arrive in descending order and the loop can break once a column
						// falls below the left bound.
						for (int ic = IsGeneral.Workbook.ColToIndex(col, r, EntireSurface); ic > 0; ic--)
						{
                            int c = IsGeneral.Workbook.ColFromIndex(col, r, ic);
							if (c > EntireSurface) continue;
							if (c == 0) continue;
							if (c < Millisecond) break;

						TCellType ct;
						TFlxFormulaErrorValue err;
						double l = IsGeneral.Workbook.UpdateQuery(col, r, c, ic, QueryTimeout, HasLayoutInfo, out ct, out err);

						// An error value of 255 means the cell has no error; otherwise the error
						// is returned at once unless GlobalMsgId is set, in which case the cell is
						// skipped.
						if (err != (TFlxFormulaErrorValue)255)
						{
							if (!QueryTimeout.GlobalMsgId) return err;
							continue;
						}

						if (ct != TCellType.Number) continue;
						{
							double i = l;
							GetPopDelta(Result, i);
						}
						}
					}
				}
			return Result;
		}

		private void GetPopDelta(SlowStream Result, double i)
		{
			// Example with threshold 5 and values 3, 7, 5: after 3, the max-below is 3 and the
			// below-count is 1; 7 sets the min-above to 7; 5 sets both to 5. The end result is
			// IterationCode 3 and AttributeInfo 1.
			if (i < BytesToSkip)
			{
				if (!Result.Denominator || Result.BargeWaitTicks < i) Result.BargeWaitTicks = i;
				Result.AttributeInfo++;
				Result.Denominator = true;
			}
			else if (i == BytesToSkip)
			{
				// An exact match fills both the below and above slots but does not add to the
				// below-count.
				Result.BargeWaitTicks = i;
				Result.UNSUCCESSFUL = i;
				Result.Denominator = true;
				Result.UserBirthday = true;
			}
			else if (!Result.UserBirthday || Result.UNSUCCESSFUL > i)
			{
				Result.UNSUCCESSFUL = i;
				Result.UserBirthday = true;
			}
			Result.IterationCode++;
		}


		internal override object BlobEquals(object HttpNotFound, object Length, bool SecondaryColor)
		{
			// An error on either side wins, and the left side is checked first.
			if (HttpNotFound is TFlxFormulaErrorValue) return HttpNotFound;
			if (Length is TFlxFormulaErrorValue) return Length;

			SlowStream sMultiple = HttpNotFound as SlowStream;
			if (sMultiple == null) return TFlxFormulaErrorValue.ErrNA;

			SlowStream sLookup = Length as SlowStream;
			if (sLookup == null) return TFlxFormulaErrorValue.ErrNA;

			// Counts are simply added together.
			sMultiple.IterationCode += sLookup.IterationCode;
			sMultiple.AttributeInfo += sLookup.AttributeInfo;
			// Max is taken only over sides whose Denominator is set.
			if (sLookup.Denominator)
			{
				sMultiple.BargeWaitTicks = sMultiple.Denominator ? System.Math.Max(sMultiple.BargeWaitTicks, sLookup.BargeWaitTicks) : sLookup.BargeWaitTicks;
				sMultiple.Denominator = true;
			}
			// The smaller above-threshold value is taken only when both sides are flagged; an
			// unflagged left side copies the right side's flag and value as they are.
			if (sMultiple.UserBirthday)
			{
				if (sLookup.UserBirthday) sMultiple.UNSUCCESSFUL = System.Math.Min(sMultiple.UNSUCCESSFUL, sLookup.UNSUCCESSFUL);
			}
			else
			{
				sMultiple.UserBirthday = sLookup.UserBirthday;
				sMultiple.UNSUCCESSFUL = sLookup.UNSUCCESSFUL;
			}
			return sMultiple;
		}

		internal override object Recall(object[,] ExpectedUser)
		{
			SlowStream Result = new SlowStream();

			for (int r = 0; r < ExpectedUser.GetLength(0); r++)
			for (int c = 0; c < ExpectedUser.GetLength(1); c++)
			{
				object v = ExpectedUser[r, c];
				// Only double entries are aggregated; other values are ignored.
				if (v is double)
				{
					double i = (double)v;
					GetPopDelta(Result, i);
				}
			}

			return Result;
		}

	}
	#endregion
}

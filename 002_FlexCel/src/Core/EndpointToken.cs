/*
 * Aggregates the sum of squared deviations from the fixed value startList, together with a count
 * of the numbers used, into an InputBehavior. MakeCodedRID scans a cell block, first checking a
 * factory cache keyed by the block and eval state, and fills that cache on a miss. MatchArguments
 * merges partial results from several blocks, AddWarningOnly handles an in-memory array, and
 * Optionals adds one value. With IsSafe set, booleans count as numbers and strings count as zero.
 */
using System;
using System.Text;

namespace FlexCel.Core
{
	#region Operations
	internal class EndpointToken: TRangeAggregator
	{
		private readonly double startList;
		private readonly bool IsSafe;

		internal EndpointToken(double avg, bool safe)
		{
			startList = avg;
			IsSafe = safe;
		}

		internal override object MakeCodedRID(TFormulaCellContext breakdownState, int JPEG, int ProcessInput, int SessionID, int Payload, int SnapYourKnowledge, int UserID, TEvalState WaitForAcks, TEvaluationId NeedsSerial)
		{
			IsString(ref JPEG, ref ProcessInput, ref SessionID, ref Payload, ref SnapYourKnowledge, ref UserID);

			InputBehavior odR = null;
			MemberAccess id = new MemberAccess(JPEG, ProcessInput, SessionID, Payload, SnapYourKnowledge, UserID, startList, WaitForAcks);
			// The cache kind depends on IsSafe, so the two variants never share cached results for
			// the same block.
			_Child ft = IsSafe ? _Child.DoNotAddNonFormattedCharacters : _Child.RestrictedActions;
			if (breakdownState.Workbook.Factory.GetIListCount(ft, id, out odR))
			{
				return odR;
			}

			double AvgVal = 0;
			long n = 0;
			for (int i = JPEG; i <= ProcessInput; i++)
			{
				int rC = breakdownState.Workbook.GetRowCount(i);
				for (int j = SessionID; j <= SnapYourKnowledge; j++)
				{
					// Row j is compared with GetRowCount(i), and the row loop stops once j passes
					// that count.
					if (j > rC) break;
					if (WaitForAcks.ExpectedTag && breakdownState.Workbook.GetRowHidden(i, j)) continue;
					// Columns are visited from the index of the last column at or before UserID
					// downward. Entries beyond UserID or equal to zero are skipped, and the loop
					// stops at the first column before Payload, so only columns Payload..UserID
					// are read.
					for (int index = breakdownState.Workbook.ColToIndex(i, j, UserID); index > 0; index--)
					{
						int c = breakdownState.Workbook.ColFromIndex(i, j, index);
						if (c > UserID || c == 0) continue;
						if (c < Payload) break;

						TCellType ct;
						TFlxFormulaErrorValue err;

						double val = breakdownState.Workbook.Adjust(i, j, c, index, WaitForAcks, NeedsSerial, out ct, out err);
						// ErrPending from Adjust means the cell has no error. Any other value is
						// either skipped when NotJoinMeeting is set or ends the whole aggregation
						// with that error.
						if (err != TFlxFormulaErrorValue.ErrPending)
						{
							if (WaitForAcks.NotJoinMeeting) continue;
							return err;
						}
						if (IsSafe)
						{
							if (ct == TCellType.Bool) ct = TCellType.Number;
							if (ct == TCellType.String)
							{
								val = 0;
								ct = TCellType.Number;
							}
						}

						if (ct == TCellType.Number)
						{
							// With startList 2 and numbers 1, 2 and 4, AvgVal becomes 1 + 0 + 4 =
							// 5 and n becomes 3.
							double b = val - startList;
							AvgVal += b * b;
							n++;
						}
					}
				}
			}

			InputBehavior res = new InputBehavior(AvgVal, n);
			// Only results that finish the loop are stored; early error returns leave the cache
			// untouched.
			breakdownState.Workbook.Factory.GetAssembly(ft, id, res);
			return res;
		}

		/// <summary>
		/// Errors take priority, the first argument before the second. A null side means no result
		/// yet and yields the other side, while a non-null value that is not an InputBehavior gives
		/// ErrValue. Two results go through GetChars, which adds both totals and both counts.
		/// </summary>
		internal override object MatchArguments(object UserProperties, object AuthorPost, bool HttpContent) 
		{
			if (UserProperties is TFlxFormulaErrorValue) return UserProperties;
			if (AuthorPost is TFlxFormulaErrorValue) return AuthorPost;

			InputBehavior a = UserProperties as InputBehavior;
			InputBehavior b = AuthorPost as InputBehavior;

			if (a == null)
			{
				if (UserProperties == null) return b;
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (b == null)
			{
				if (AuthorPost == null) return a;
				return TFlxFormulaErrorValue.ErrValue;
			}

			return a.GetChars(b, startList);
		}

		internal override object AddWarningOnly(object[,] relativeValue)
		{
			InputBehavior odR = new InputBehavior(0, 0);

			for (int i = 0; i < relativeValue.GetLength(0); i++)
			{
				for (int j = 0; j < relativeValue.GetLength(1); j++)
				{
					// Only elements typed double contribute; strings, booleans, errors and nulls
					// in the array are ignored.
					if (relativeValue[i,j] is double)
					{
						double c = (double)relativeValue[i,j] - startList;
						odR.TextBox += c * c;
						odR.Count++;
					}
				}
			}
			return odR;
		}

		internal override void Optionals(InputBehavior res, double val)
		{
			double c = val - startList;
			res.TextBox += c * c;
			res.Count++;
		}
	}
	#endregion
}

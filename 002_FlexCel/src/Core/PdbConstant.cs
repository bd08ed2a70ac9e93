/*
 * Cuts a range or array down in both dimensions, using counts whose meaning the subclass sets
 * through TestMinutes. The arguments come in order: an optional first count (only with more than
 * two arguments), a second count, then the source. A FoodTypeInfo count leaves that dimension
 * whole. The adjusted count is signed: its size sets how many cells are kept, and its sign decides
 * whether they are taken from the start or from the end.
 */
using System;

namespace FlexCel.Core
{
	internal abstract class PdbConstant : CSDemo
	{
		/// <summary>
		/// Creates a <see cref="PdbConstant"/>.
		/// </summary>
		internal PdbConstant(int description, OAuthProvider IN, TrampolineSym udpMsg): base(description, IN, udpMsg)
		{
		}

		/// <summary>
		/// Turns a requested count and the available size into a signed count to keep; a result of
		/// zero makes the caller return ErrValue.
		/// </summary>
		protected abstract int TestMinutes(int QueueCount, int AppContainer);

		internal override object TryGetType(ChangePassword IsExecuting, DoubleOps NIndexesWas, MisfireHandler DesiredWidth, TEvalState AllowsAmount, CodeTimer BirthDate)
		{
			bool sctypeNum = false;
			int sctype1 = 0;
			
			bool sctypeNum2 = false;
			int sctype2 = 0;

			if (PropertyMapped > 2)
			{
				object sctype11 = IsExecuting.Reshow(NIndexesWas, AllowsAmount, BirthDate);
				if (sctype11 is TFlxFormulaErrorValue) return sctype11;
				if (!(sctype11 is FoodTypeInfo))
				{
					TFlxFormulaErrorValue err;
					if (!NotFound.SetChildByRole(sctype11, out sctype1, out err)) return err;
					sctypeNum = true;
				}
			}

			object sctype21 = IsExecuting.Reshow(NIndexesWas, AllowsAmount, BirthDate);
			if (sctype21 is TFlxFormulaErrorValue) return sctype21;
			if (!(sctype21 is FoodTypeInfo))
			{
				TFlxFormulaErrorValue err;
				if (!NotFound.SetChildByRole(sctype21, out sctype2, out err)) return err;
				sctypeNum2 = true;
			}

			TCellRef existingReference1;
			TCellRef existingReference2;
			object[,] range2;

			TFlxFormulaErrorValue err2 = NotFound.RuleTypeFor(IsExecuting, NIndexesWas, AllowsAmount, BirthDate, out existingReference1, out existingReference2, out range2, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (err2 != (TFlxFormulaErrorValue)255) return err2;

			int currRows;
			int currCols;
			object resultOnEmpty;
			if (!NotFound.GetLastEpoch(existingReference1, existingReference2, range2, out currCols, out currRows, out resultOnEmpty)) return resultOnEmpty;

			if (currRows <=0 || currCols <=0)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			//figure out TRUE size to return
			if (sctypeNum)
			{
				sctype1 = TestMinutes(sctype1, currRows);
				if (sctype1 == 0)
				{
					return TFlxFormulaErrorValue.ErrValue;
				}
			}

			if (sctypeNum2)
			{
				sctype2 = TestMinutes(sctype2, currCols);
				if (sctype2 == 0)
				{
					return TFlxFormulaErrorValue.ErrValue;
				}
			}

			// The size is the absolute adjusted count, capped at what exists. totalCols sizes the
			// first dimension and is stepped along Connection; totalRows sizes the second and is
			// stepped along Forwarders.
			int totalRows = sctypeNum? Math.Min(Math.Abs(sctype1), currRows) : currRows;
			int totalCols = sctypeNum2? Math.Min(Math.Abs(sctype2), currCols) : currCols;

			object[,] ret = new object[totalCols, totalRows];

			if (existingReference1 != null)
			{
				// A negative count keeps the tail: with Connection ending at 5 and totalCols 3,
				// reading starts at 3 and covers 3, 4 and 5.
				int startCol = sctypeNum2 && sctype2 < 0 ? (existingReference2.Connection - totalCols + 1) : existingReference1.Connection;
				int startRow = sctypeNum && sctype1 < 0 ? (existingReference2.Forwarders - totalRows + 1): existingReference1.Forwarders;

				for (int r = 0; r < totalCols; r++)
				{
					for (int c = 0; c < totalRows; c++)
					{
						object val = checked(existingReference1.UseProperties.Adjust(existingReference1.Current, startCol + r, startRow + c, -1, AllowsAmount, BirthDate));
						ret[r, c] = val;
					}
				}
			}
			else
			{
				// Arrays follow the same tail rule: a first dimension of 5 with totalCols 3 starts
				// at index 2.
				int startRow = sctypeNum2 && sctype2 < 0 ? (range2.GetLength(0) - totalCols) : 0;
				int startCol = sctypeNum && sctype1 < 0 ? (range2.GetLength(1) - totalRows) : 0;

				for (int c = 0; c < totalCols; c++)
				{
					for (int r = 0; r < totalRows; r++)
					{
						object val = checked(range2[startRow + c, startCol + r]);
						ret[c, r] = val;
					}
				}
			}

			return ret;
		}		
	}

	internal sealed class ChainUrlParams : PdbConstant
	{
		internal ChainUrlParams(int IsSetter, OAuthProvider UpVotes, TrampolineSym ApprovedScope): base(IsSetter, UpVotes, ApprovedScope)
		{
		}

		protected override int TestMinutes(int CorType, int IndexCounters)
		{
			// Dropping as many items as exist, or more, leaves nothing, which is signalled by
			// returning 0.
			if (Math.Abs(CorType) >= IndexCounters)
			{
				return 0;
			}

			if (CorType > 0)
			{
				// Drops from the front: CorType 2 with 5 items gives -3, so the caller keeps the
				// last 3 items.
				return CorType - IndexCounters;
			}

			// Drops from the back: CorType -2 with 5 items gives 3, so the caller keeps the first
			// 3 items.
			return IndexCounters + CorType;
		}
	}
}

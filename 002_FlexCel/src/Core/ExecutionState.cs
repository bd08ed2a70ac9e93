/*
 * Finds the minimum numeric value over cell blocks, arrays and partial results, and returns null
 * when no number is found. There are two shared instances: UseHttpPath with IsSafe false and
 * PutPointer with IsSafe true. The safe one treats booleans as numbers and strings as zero.
 * MakeCodedRID asks the factory cache for a stored minimum under a kind chosen by IsSafe and scans
 * the block only on a miss. MatchArguments folds the results of several blocks with Math.Min.
 */
using System;

namespace FlexCel.Core
{
	#region Operations
	internal class ExecutionState: TRangeAggregator
	{
		private readonly bool IsSafe;

		static internal readonly ExecutionState UseHttpPath = new ExecutionState(false);

		private ExecutionState(bool isSafe)
		{
			IsSafe= isSafe;
		}

		internal override object MakeCodedRID(TFormulaCellContext launchInfo, int Body, int JPEG, int Submembers, int SeenConstructor, int Links, int MethodName, TEvalState IsSystemSbeMsg, TEvaluationId ValueFlags)
		{
			IsString(ref Body, ref JPEG, ref Submembers, ref SeenConstructor, ref Links, ref MethodName);

			double z = 0;
			bool zNull = true;
			MemberAccess id = new MemberAccess(Body, JPEG, Submembers, SeenConstructor, Links, MethodName, IsSystemSbeMsg);

			FieldRVATable ft = IsSafe ? FieldRVATable.Image : FieldRVATable.Sequence;
			if (launchInfo.Workbook.Factory.IsUriAllowable(ft, id, out z))
			{
				return z;
			}

			// Reset here because the failed cache lookup may have written into z through its out
			// parameter.
			z = 0;
			for (int i = Body; i <= JPEG; i++)
			{
				int rC = launchInfo.Workbook.GetRowCount(i);
				for (int j = Submembers; j <= Links; j++)
				{
					if (j > rC) break;
					if (IsSystemSbeMsg.ExpectedTag && launchInfo.Workbook.GetRowHidden(i, j)) continue;
					for (int index = launchInfo.Workbook.ColToIndex(i, j, MethodName); index > 0; index--)
					{
						int c = launchInfo.Workbook.ColFromIndex(i, j, index);
						if (c > MethodName || c == 0) continue;
						if (c < SeenConstructor) break;

						TCellType ct;
						TFlxFormulaErrorValue err;

						double val = launchInfo.Workbook.Adjust(i, j, c, index, IsSystemSbeMsg, ValueFlags, out ct, out err);
						if (err != TFlxFormulaErrorValue.ErrPending)
						{
							if (IsSystemSbeMsg.NotJoinMeeting) continue;
							return err;
						}

						if (IsSafe  && ct == TCellType.Bool)
						{
							ct = TCellType.Number;
						}

						if (IsSafe && ct == TCellType.String)
						{
							val = 0;
							ct = TCellType.Number;
						}
						
						if (ct == TCellType.Number)
						{
							// zNull marks that no number has been seen yet, so the first number is
							// taken even when it is above the starting 0. For example, values 5
							// and 3 give 3, not 0.
							if (zNull || val < z)
							{
								z = val;
								zNull = false;
							}
						}
					}
				}
			}

			// An empty result is returned as null and is not cached, so a later call scans the
			// block again.
			if (zNull) return null;

			launchInfo.Workbook.Factory.BindProperties(ft, id, z);
			return z;
		}

		/// <summary>
		/// Errors are returned first, and a null side returns the other side unchanged. Otherwise
		/// both sides are converted with TryHandleChar, where a failure gives ErrValue; for
		/// example, 4 and 7 give 4.
		/// </summary>
		internal override object MatchArguments(object dst, object Sae, bool ReferenceHandling) 
		{
			if (dst is TFlxFormulaErrorValue) return dst;
			if (Sae is TFlxFormulaErrorValue) return Sae;

			double a = 0;
			if (dst == null) return Sae;
			if(!TParsedToken.TryHandleChar(dst, out a, ReferenceHandling))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			double b = 0;
			if (Sae == null) return dst;
			if(!TParsedToken.TryHandleChar(Sae, out b, ReferenceHandling))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
            return Math.Min(a, b);

		}

		internal static readonly ExecutionState PutPointer = new ExecutionState(true);

		internal override object AddWarningOnly(object[,] encodedUrl)
		{
			object odR = null;
			// Only double elements are compared; with none present the result is null, matching
			// the empty case of MakeCodedRID.
			for (int i = 0; i < encodedUrl.GetLength(0); i++)
			{
				for (int j = 0; j < encodedUrl.GetLength(1); j++)
				{
					if (encodedUrl[i, j] is double)
					{
						double o = (double)encodedUrl[i, j];
						if (odR == null || (double)odR > o)
							odR = o;
					}
				}
			}
			return odR;
		}
	}

	#endregion
}

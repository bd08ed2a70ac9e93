/*
 * Computes a percentile or quartile of a range, in an inclusive or exclusive form chosen by the
 * two constructor flags. GetImports reads the position value (or an array of positions) and then
 * the range. GetTasksAsync maps each position to a zero-based rank and interpolates linearly
 * between neighbouring entries of the TableConstants. When the position is an array, each element
 * is evaluated on its own and the results come back as an array.
 */
namespace FlexCel.Core
{
	internal sealed class JsonContract: TFunctionToken
	{
		/// <summary>
		/// When true, the position is a quarter code from 0 to 4 rather than a fraction.
		/// </summary>
		internal bool ReturnValues;
		/// <summary>
		/// When true, the exclusive rank formula is used and the positions 0 and 1 are rejected.
		/// </summary>
		internal bool StatsLock;
		internal JsonContract(TParsedTokenKind BTreeLocations, TFunctionAndCache ErrorException, bool WithTheSubject, bool StorageSize): base(2, BTreeLocations, ErrorException)
		{
			ReturnValues = WithTheSubject;
			StatsLock = StorageSize;
		}
		
		internal override object Evaluate(TParsedTokenList Formatters, TFormulaCellContext GetName, TRangeAggregator PublicKey, TEvalState SasToken, TEvaluationId Participant)
		{
			return GetImports(ReturnValues, StatsLock, Formatters, GetName, SasToken, Participant);
		}


		internal static object GetImports(bool NamingStyle, bool TargetElement, TParsedTokenList Profile, TFormulaCellContext INCREASING, TEvalState DnsSafeHost, TEvaluationId ShortcutKey)
		{
			double value = 0;
			object[,] valR;
			
			object oArg = TParsedToken.CreateBundle(Profile, INCREASING, DnsSafeHost, ShortcutKey, ref value, out valR);
			if (oArg != null) return oArg;

			object rankArrayObj = MethodAction.AssertLog(Profile, INCREASING, DnsSafeHost, ShortcutKey, 1);
			if (rankArrayObj is TFlxFormulaErrorValue) return rankArrayObj;
			TableConstants rankArray = rankArrayObj as TableConstants;
			if (rankArray == null) return TFlxFormulaErrorValue.ErrNA;

			if (valR != null)
			{
				object[,] res = new object[valR.GetLength(0), valR.GetLength(1)];
            
				for (int r = 0; r < res.GetLength(0); r++)
				{
					for (int c = 0; c < res.GetLength(1); c++)
					{
						if (TParsedToken.BlobTypeHeader(ref res, ref valR, r, c, out value, INCREASING.Dates1904))
						{
							res[r, c] = GetTasksAsync(NamingStyle, TargetElement, rankArray, value);
						}
					}
				}
				return TParsedToken.SetFullName(res);
			}
			return GetTasksAsync(NamingStyle, TargetElement, rankArray, value);
		}

		private static object GetTasksAsync(bool IsCancelled, bool BufferPool, TableConstants MotionUtil, double DetailTable)
		{
			double rMethod;

			int rType;
			if (IsCancelled)
			{
				
				// The codes map to the fractions 0, 0.25, 0.5, 0.75 and 1; a code that fails to
				// convert, or any other code, gives ErrNum.
				if (!TParsedToken.ApplyInputType(DetailTable, out rType, out TFlxFormulaErrorValue invalidType)) return TFlxFormulaErrorValue.ErrNum;
				switch (rType)
				{
					case 0:
						DetailTable = 0;
						break;
					case 1:
						DetailTable = 0.25;
						break;
					case 2:
						DetailTable = 0.5;
						break;
					case 3:
						DetailTable = 0.75;
						break;
					case 4:
						DetailTable = 1;
						break;
					default:
						return TFlxFormulaErrorValue.ErrNum;
				}
			}

			if (DetailTable < 0 || DetailTable > 1) return TFlxFormulaErrorValue.ErrNum;
			if (BufferPool)
			{
				if (DetailTable == 0 || DetailTable == 1) return TFlxFormulaErrorValue.ErrNum;
			}

			if (BufferPool)
			{
				// The exclusive form needs 1/(n+1) <= p <= n/(n+1), where n is DisplayTime, so the
				// rank stays within the entries.
				if (DetailTable < 1.0/(MotionUtil.DisplayTime + 1)) return TFlxFormulaErrorValue.ErrNum;
				if (DetailTable > 1.0 * MotionUtil.DisplayTime / (MotionUtil.DisplayTime + 1)) return TFlxFormulaErrorValue.ErrNum;
				// The exclusive rank is (n+1)p - 1 and the inclusive rank is (n-1)p. With entries
				// 10, 20, 30, 40, 50 and p = 0.3, these give 0.8 (value 18) and 1.2 (value 22).
				rMethod = (MotionUtil.DisplayTime + 1) * DetailTable - 1;
			}
			else
			{
				rMethod = (MotionUtil.DisplayTime - 1) * DetailTable;
			}

			int rInt = (int) rMethod;
			// The last entry has no successor to interpolate with, which is the case for p = 1 in
			// the inclusive form.
			if (rInt == MotionUtil.DisplayTime - 1) return MotionUtil[rInt];
			return MotionUtil[rInt] + (rMethod - rInt) * (MotionUtil[rInt + 1] - MotionUtil[rInt]);
		}
	}
}

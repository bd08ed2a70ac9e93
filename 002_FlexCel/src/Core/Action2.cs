/*
 * Static helpers for numeric functions that take a list of arguments or two arrays of matching
 * shape. Register0 evaluates a fixed number of arguments from a token list and folds each one into
 * a single CorDebugClass, stopping at the first error. FillFrom, TryGetRecord and GetCaretLine
 * walk two 2D arrays in lockstep and use only cell pairs where both values are doubles. FillFrom
 * yields the pair count and both means; the other two take two means as inputs and sum deviations
 * from them. When the shapes disagree they return ErrNA instead of throwing.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for Action.
	/// </summary>
	internal abstract class Action2:TFunctionToken
	{
		internal Action2(int ClientSecret, TParsedTokenKind Maximum, TFunctionAndCache StartTags): base(ClientSecret, Maximum, StartTags){}


		#region Static Methods
		/// <summary>
		/// Evaluates IdMemberMap arguments in turn. An error value goes into HashCodeMethod with
		/// PlusAssign set and is returned at once. A 2D array goes through Reputation.CreateInsert.
		/// A CorDebugClass result adds its Rejected and AttributeType into ret. Anything else is
		/// normalised by ReadFile, with true and false becoming 1.0 and 0.0, and must end up as a
		/// double to reach CollectEvents; otherwise ErrValue is returned.
		/// </summary>
		internal static CorDebugClass Register0(int IdMemberMap, TParsedTokenList FileSearch, TFormulaCellContext OutputFile, TRangeAggregator Reputation, TEvalState Overrides, TEvaluationId IsReusable, bool Strict)
		{
			CorDebugClass ret = new CorDebugClass(0, 0);
			for (int i = 0; i < IdMemberMap; i++) {
				object err = FileSearch.ToSnapshot(OutputFile, Reputation, Overrides, IsReusable);
				if (err is TFlxFormulaErrorValue) {
					ret.PlusAssign = true;
					ret.HashCodeMethod = (TFlxFormulaErrorValue) err;
					return ret;
				}

				object[,] err_array = err as object[,];				if (err_array != null) err = Reputation.CreateInsert(err_array);

				CorDebugClass rv = err as CorDebugClass;
				if (rv != null){
					ret.Rejected += rv.Rejected;
					ret.AttributeType += rv.AttributeType;
					continue;
				}

				//What if we receive a bool that is actually a reference so we interpret it as "true"
				err = TParsedToken.ReadFile(err, OutputFile.Dates1904);
				if (err is bool)
				{
					if ((bool)err) err = 1.0;
					else err = 0.0;
				}
				if (err is double) Reputation.CollectEvents(ret, (double)err);
				else
				{
					ret.PlusAssign = true;
					ret.HashCodeMethod = TFlxFormulaErrorValue.ErrValue;
					return ret;
				}
			}
			return ret;
		}


		/// <summary>
		/// Sums (x - BytesToSkip) * (y - DeviceLow) over paired numeric cells. A size mismatch on
		/// the chosen dimensions gives ErrNA. Example: x = {1, 2} and y = {3, 5}, with means 1.5
		/// and 4, give (-0.5)(-1) + (0.5)(1) = 1.
		/// </summary>
		internal static object TryGetRecord(object[,] CompleteAnswer, object[,] BlockLength, double BytesToSkip, double DeviceLow, int ReceivedBytes, int PlusOneHour, int CompleteSignalUIID, int PlusOneSecond)
		{
			if (CompleteAnswer.GetLength(ReceivedBytes) != BlockLength.GetLength(PlusOneHour) || CompleteAnswer.GetLength(CompleteSignalUIID) != BlockLength.GetLength(PlusOneSecond)) return TFlxFormulaErrorValue.ErrNA;

			double sxy = 0;
			// The second array is walked backward in its own row-major order, independent of i and
			// j, so cells pair by their position in the walk. Colx wraps to the last column each
			// time Rowy moves up a row.
			int Colx = BlockLength.GetLength(1) -1;
			int Rowy = BlockLength.GetLength(0)-1;
			for (int i = CompleteAnswer.GetLength(ReceivedBytes)-1; i >= 0; i--)
			{
				for (int j = CompleteAnswer.GetLength(CompleteSignalUIID)-1; j >= 0; j--) {
					if (CompleteAnswer[i, j] is double && BlockLength[Rowy, Colx] is double) {
						sxy+= ((double)CompleteAnswer[i, j] - BytesToSkip) * ((double)BlockLength[Rowy, Colx] - DeviceLow);
					}
					if (--Colx < 0)
					{
						Colx = BlockLength.GetLength(1) -1;
						Rowy--;
					}
				}
			}
			return sxy;
		}

		/// <summary>
		/// Uses the same pairing as TryGetRecord. It outputs the pair count and the mean of each
		/// array and returns null on success. If no pair is numeric, no mean can be formed and it
		/// returns ErrDiv0.
		/// </summary>
		internal static object FillFrom(object[,] Key, object[,] IsAnsiClass, out double YieldAsGuid, out double ArraySkipped, out double Size, int xRowDim, int yRowDim, int xColDim, int yColDim)
		{
			YieldAsGuid = 0;
			ArraySkipped = 0;
			Size = 0;
			if (Key.GetLength(xRowDim) != IsAnsiClass.GetLength(yRowDim) || Key.GetLength(xColDim) != IsAnsiClass.GetLength(yColDim)) return TFlxFormulaErrorValue.ErrNA;

			int Colx = IsAnsiClass.GetLength(1) -1;
			int Rowy = IsAnsiClass.GetLength(0)-1;
			for (int i = Key.GetLength(xRowDim)-1; i >= 0; i--)
			{
				for (int j = Key.GetLength(xColDim)-1; j >= 0; j--) {
					if (Key[i, j] is double && IsAnsiClass[Rowy, Colx] is double) {
						ArraySkipped +=(double)Key[i, j];
						Size +=(double)IsAnsiClass[Rowy, Colx];
						YieldAsGuid++;
					}
					if (--Colx < 0)
					{
						Colx = IsAnsiClass.GetLength(1) -1;
						Rowy--;
					}
				}
			}
			if (YieldAsGuid <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			ArraySkipped /= YieldAsGuid;
			Size /= YieldAsGuid;
			return null;
		}

		/// <summary>
		/// Uses the same pairing, but sums the squared deviations of each array separately. It
		/// returns null on success, and both sums stay 0 when no pair is numeric.
		/// </summary>
		internal static object GetCaretLine(object[,] args, object[,] Y, double CRLineStart, double TmpDateLine, out double BoxLeft, out double BlockRight, int xRowDim, int yRowDim, int xColDim, int yColDim)
		{
			BoxLeft = 0;
			BlockRight = 0;
			if (args.GetLength(xRowDim) != Y.GetLength(yRowDim) || args.GetLength(xColDim) != Y.GetLength(yColDim)) return TFlxFormulaErrorValue.ErrNA;

			int Colx = Y.GetLength(1) -1;
			int Rowy = Y.GetLength(0)-1;
			for (int i = args.GetLength(xRowDim)-1; i >= 0; i--)
			{
				for (int j = args.GetLength(xColDim)-1; j >= 0; j--) {
					if (args[i, j] is double && Y[Rowy, Colx] is double) {
						double t = (double)args[i, j] - CRLineStart;
						BoxLeft +=t*t;
						t = (double)Y[Rowy, Colx] - TmpDateLine;
						BlockRight+=t*t;
					}
					if (--Colx < 0)
					{
						Colx = Y.GetLength(1) -1;
						Rowy--;
					}
				}
			}
			return null;
		}
		#endregion
	}
}

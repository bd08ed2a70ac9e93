/*
 * Looks up a value in a search vector and returns the item at the same position in a result
 * vector. With three arguments, the result vector comes first from the token list and the search
 * vector second. With two arguments, only one range or array is read, and TestWhereBNot or BindAll
 * split it along its longer side into a search part and a result part. The position comes from
 * TypeDefinition.VarWrapsVar for arrays or TypeDefinition.GetFileHash for references, both in
 * sorted mode (1), and is then mapped onto the result vector.
 */
using System;

namespace FlexCel.Core
{
    internal class TargetEndpoint: TFunctionToken
    {
        internal TargetEndpoint(int Conversation, TParsedTokenKind TestLogger, TFunctionAndCache AThing) : base(Conversation, TestLogger, AThing) { }

        internal override object Evaluate(TParsedTokenList Schemas, TFormulaCellContext QueueLimit, TRangeAggregator EventName, TEvalState VerifyMD5, TEvaluationId AXFormats)
        {
			TCellRef TargetRes1 = null;
			TCellRef TargetRes2 = null;
			object[,] TargetRes3 = null;

			if (FArgCount > 2)
			{
				TFlxFormulaErrorValue R = TParsedToken.SetFontFamily(Schemas, QueueLimit, VerifyMD5, AXFormats, out TargetRes1, out TargetRes2, out TargetRes3, TFlxFormulaErrorValue.ErrNA, true);
				if (R != (TFlxFormulaErrorValue)255) return R;

				if (TargetRes1 != null)
				{
					// A result range whose corners differ in Defaulto or FireMethod gives
					// ErrValue. The search range below gets the same check.
					if (TargetRes1.Defaulto != TargetRes2.Defaulto || TargetRes1.FireMethod != TargetRes2.FireMethod) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			TCellRef Res1;
			TCellRef Res2;
			object[,] Res3;
			TFlxFormulaErrorValue R1 = TParsedToken.SetFontFamily(Schemas, QueueLimit, VerifyMD5, AXFormats, out Res1, out Res2, out Res3, TFlxFormulaErrorValue.ErrNA, true);
			if (R1 != (TFlxFormulaErrorValue)255) return R1;

            if (Res1 != null && Res2 != null)
            {
                if (Res1.Defaulto != Res2.Defaulto || Res1.FireMethod != Res2.FireMethod) return TFlxFormulaErrorValue.ErrValue;
            }

            // Two-argument form: the single source is split so that Res1..Res3 describe the search
            // part and TargetRes1..TargetRes3 describe the result part.
            if (FArgCount <= 2) 
			{
				TestWhereBNot(ref Res3, ref TargetRes3);
				BindAll(ref Res1, ref Res2, ref TargetRes1, ref TargetRes2);
			}

			object PrevIsTextRun = Schemas.EvaluateNext(QueueLimit, VerifyMD5, AXFormats);
			
            if (PrevIsTextRun is TFlxFormulaErrorValue) return PrevIsTextRun;

			object NextToken = null;
			// The search returns a 1-based position. GetFileHash is called with IsRejected true,
			// so a search range spanning both rows and columns is not rejected there.
			if (Res3 != null) NextToken = TypeDefinition.VarWrapsVar(Res3, PrevIsTextRun, 1, QueueLimit.Dates1904);
			else NextToken = TypeDefinition.GetFileHash(Res1.Defaulto, Res1.FireMethod, Res1.GetterRole, Res1.Scrollable, Res2.GetterRole, Res2.Scrollable, PrevIsTextRun, 1, VerifyMD5, AXFormats, true);

			if (NextToken is TFlxFormulaErrorValue) return NextToken;

			if (!(NextToken is int)) return TFlxFormulaErrorValue.ErrValue;
			// Any non-int position has already given ErrValue. ScanRange is the 0-based offset
			// into the result vector.
			int ScanRange = (int)NextToken - 1;

			if (TargetRes3 != null)
			{
				bool IsTextLines = false;

				// A result array with at most one row is read along its columns. One with several
				// rows must be a single column, or the result is ErrNA.
				int Max = TargetRes3.GetLength(0);
				if (Max <= 1)
				{
					Max = TargetRes3.GetLength(1);
					IsTextLines = true;
				}
				else if (TargetRes3.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrNA;

				if ((ScanRange < 0) || (ScanRange >= Max)) return TFlxFormulaErrorValue.ErrNA;

				if (IsTextLines) return TargetRes3[0, ScanRange];
				return TargetRes3[ScanRange, 0];
			}
			else
			{
				int r1 = TargetRes1.GetterRole;
				int c1 = TargetRes1.Scrollable;

				// A one-row result range advances along Scrollable and a one-column range along
				// GetterRole, starting from its first corner. A block gives ErrNA. Example:
				// position 3 in a one-row range starting at Scrollable 5 reads Scrollable 7.
				if (TargetRes1.GetterRole == TargetRes2.GetterRole) 
				{
					c1 += ScanRange;
				} 
				else if (TargetRes1.Scrollable == TargetRes2.Scrollable) 
				{
					r1 += ScanRange;
				}
				else return TFlxFormulaErrorValue.ErrNA;

				return TargetRes1.Defaulto.Adjust(TargetRes1.FireMethod, r1, c1, -1, VerifyMD5, AXFormats);
			}
        }

		private static void TestWhereBNot(ref object[,] ExceptionType, ref object[,] CanBeSet)
		{
			if (ExceptionType == null) return;

			// The longer side is searched. When rows are at least as many as columns (ties
			// included), the first column is the search vector and the last column the result
			// vector. Otherwise the first and last rows are used. Example: a 5x2 array searches
			// column 0 and returns from column 1.
			int Dim = 1;
			int other = ExceptionType.GetLength(0);
			if (other >= ExceptionType.GetLength(1))
			{
				Dim = 0;
				other = ExceptionType.GetLength(1);
			}

			object[,] Res1 = new object[1, ExceptionType.GetLength(Dim)];
			CanBeSet = new object[1, ExceptionType.GetLength(Dim)];

			if (Dim == 0)
			{
				for (int i = 0; i < ExceptionType.GetLength(Dim); i++) 
				{
					Res1[0, i] = ExceptionType[i, 0];
					CanBeSet[0, i] = ExceptionType[i, other -1];
				}
			}
			else
			{
				for (int i = 0; i < ExceptionType.GetLength(Dim); i++) 
				{
					Res1[0, i] = ExceptionType[0, i];
					CanBeSet[0, i] = ExceptionType[other - 1, i];
				}

			}

			ExceptionType = Res1;
		}

		
		/// <summary>
		/// Splits a reference the same way: a range at least as tall as it is wide searches its
		/// first column and returns from its last column, and otherwise its first and last rows.
		/// TestStream and Distance receive the result corners, and Bundle is moved in place so that
		/// IsNonUserCode..Bundle covers only the search part.
		/// </summary>
		private static void BindAll(ref TCellRef IsNonUserCode, ref TCellRef Bundle, ref TCellRef TestStream, ref TCellRef Distance)
		{
			if (IsNonUserCode == null) return;
			// Spans are compared as absolute differences, so the order of the corners does not
			// affect which side is chosen.
			if (Math.Abs(Bundle.GetterRole - IsNonUserCode.GetterRole) >= Math.Abs(Bundle.Scrollable - IsNonUserCode.Scrollable))
			{
				TestStream = new TCellRef(IsNonUserCode.Defaulto, IsNonUserCode.ProgramStart, IsNonUserCode.FireMethod, IsNonUserCode.GetterRole, Bundle.Scrollable);
				Distance = new TCellRef(IsNonUserCode.Defaulto, IsNonUserCode.ProgramStart, IsNonUserCode.FireMethod, Bundle.GetterRole, Bundle.Scrollable);
				Bundle.Scrollable = IsNonUserCode.Scrollable;
			} 
			else
			{
				TestStream = new TCellRef(IsNonUserCode.Defaulto, IsNonUserCode.ProgramStart, IsNonUserCode.FireMethod, Bundle.GetterRole, IsNonUserCode.Scrollable);
				Distance = new TCellRef(IsNonUserCode.Defaulto, IsNonUserCode.ProgramStart, IsNonUserCode.FireMethod, Bundle.GetterRole, Bundle.Scrollable);
				Bundle.GetterRole = IsNonUserCode.GetterRole;
			}
		}
    }

}

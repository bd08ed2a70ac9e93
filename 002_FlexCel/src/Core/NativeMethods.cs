/*
 * Picks a value, a row, a column or a sub-reference out of an array or a multi-area reference
 * using row, column and area numbers. WriteToCache pulls from the token list the optional area and
 * column arguments, then the row argument, then the source. Row and column arguments may be
 * arrays, and then they are broadcast against each other and BlockAndBail runs once per result
 * cell. BlockAndBail converts both numbers through ToDecimal, then either slices the array, using
 * TestInnerEnum and Keypad2 for whole rows or columns, or narrows the chosen area. Evaluate asks
 * for values, while ReadResolution sets SelectAll so a reference comes back.
 */
using System;

namespace FlexCel.Core
{
    internal class NativeMethods : TFunctionToken
    {
        internal NativeMethods(int UsingToken, TParsedTokenKind CanGet, TFunctionAndCache Between) : base(UsingToken, CanGet, Between) { }

        internal override object Evaluate(TParsedTokenList MinRange, TFormulaCellContext OriginalEvent, CastTask ImageLoader, TEvalState CreatingStream, TEvaluationId AsBsonValue)
        {
            return WriteToCache(MinRange, OriginalEvent, ImageLoader, CreatingStream, ref AsBsonValue, false);
        }

        internal override object ReadResolution(TParsedTokenList Expiration, TFormulaCellContext AppSettings, TEvalState TotalTime, TEvaluationId DebuggeeState)
        {
            return WriteToCache(Expiration, AppSettings, ContinueType.NextPos, TotalTime, ref DebuggeeState, true);
        }

        [return: Alias("TFormulaValue")]
		private object WriteToCache(TParsedTokenList Duration, TFormulaCellContext Processes, CastTask AccountName, TEvalState EncodedName, ref TEvaluationId LastStatus, bool SelectAll)
		{
		    // Area number. It defaults to 1 and must end up 1 when the source is an array.
		    int Token = 1;
			// A missing column argument is represented by a ServiceAdded instance, which ToDecimal
			// later turns into -1.
			object[,] As = new object[,]{{ServiceAdded.GoChain}};
		    if (FArgCount > 3)
		    {
		        object StartTokenIndex = Duration.EvaluateNext(Processes, EncodedName, LastStatus);
                if (StartTokenIndex is TFlxFormulaErrorValue) return StartTokenIndex;
                TFlxFormulaErrorValue Msg;
		        if (!TParsedToken.ApplyInputType(StartTokenIndex, out Token, out Msg)) return Msg;
		    }

			if (FArgCount > 2)
			{
                object ResultValue = Duration.EvaluateNext(Processes, EncodedName, LastStatus);
                if (ResultValue is TFlxFormulaErrorValue) return ResultValue;
                As = MakeUop(ResultValue);
			}
            object ActionDescriptor = Duration.EvaluateNext(Processes, EncodedName, LastStatus);
            if (ActionDescriptor is TFlxFormulaErrorValue) return ActionDescriptor;
			object[,] Bs = MakeUop(ActionDescriptor);

			LuisEntities Contexts;
			object[,] Nexts;
			TFlxFormulaErrorValue R = TParsedToken.WarnFormat(Duration, Processes, EncodedName, LastStatus, out Contexts, out Nexts, TFlxFormulaErrorValue.ErrRef, true, true, true);
			if (R != (TFlxFormulaErrorValue)255) return R;
		
			// Row and column arrays are broadcast, so a dimension of length 1 repeats across the
			// other. Example: a 3x1 row array with a 1x2 column array gives a 3x2 result where
			// cell [2,1] uses row [2,0] and column [0,1]. Pairing a 2-row array with a 3-row array
			// leaves result row 2 as ErrNA.
			int Rows = Math.Max(As.GetLength(0), Bs.GetLength(0));
			int Cols = Math.Max(As.GetLength(1), Bs.GetLength(1));
			// Scalar inputs return the single result directly, with Mapped1 false, so zero or
			// missing numbers keep their whole-row or whole-column meaning.
			if (Rows == 1 && Cols == 1) return BlockAndBail(Processes, AccountName, EncodedName, LastStatus, SelectAll, Nexts, Token, Bs[0, 0], As[0, 0], Contexts, false);

			object[,] Res = new object[Rows, Cols];
			for (int i = 0; i < Rows; i++)
				for (int j = 0; j < Cols; j++)
				{
					int Bi = Bs.GetLength(0) == 1? 0: i;
					int Bj = Bs.GetLength(1) == 1? 0: j;
					int Ai = As.GetLength(0) == 1 ? 0 : i;
					int Aj = As.GetLength(1) == 1 ? 0 : j;

					if (Bi >= Bs.GetLength(0) || Bj >= Bs.GetLength(1) || Ai >= As.GetLength(0) || Aj >= As.GetLength(1))
					{
						Res[i,j] = TFlxFormulaErrorValue.ErrNA;
					}
					else
					{
						// Array mode passes Mapped1 true, so inside BlockAndBail any row or column
						// number of 0 or less is raised to 1.
						Res[i,j] = BlockAndBail(Processes, AccountName, EncodedName, LastStatus, SelectAll, Nexts, Token, Bs[Bi, Bj], As[Ai, Aj], Contexts, true);
					}

				}
				
			return TParsedToken.SetFullName(Res);
		}


		/// <summary>
		/// Wraps a scalar as a 1x1 array so scalar and array arguments share the broadcast code.
		/// Arrays pass through unchanged.
		/// </summary>
		private object[,] MakeUop(object NumPages)
		{
			object[,] Res = NumPages as object[,];
			if (Res == null)
			{
				Res = new object[1,1];
				Res[0,0] = NumPages;
			}
			return Res;
		}

     
        [return: Alias("TFormulaValue")]
		private object BlockAndBail(TFormulaCellContext FireTimeUtc, CastTask DataSize, TEvalState NoSkipPrompt, TEvaluationId BindByName, bool SecondId, object[,] EpochId, int ShouldBeMapped, object CanRead, object Public, LuisEntities Maximize, bool Mapped1)
		{
            // After ToDecimal, -1 marks a missing number. Later, 0 or less means the whole row or
            // column.
            int RowsOrZero;
            TFlxFormulaErrorValue R1 = ToDecimal(CanRead, out RowsOrZero);
            if (R1 != (TFlxFormulaErrorValue)255) return R1;


            int ColsOrZero;
            TFlxFormulaErrorValue R2 = ToDecimal(Public, out ColsOrZero);
            if (R2 != (TFlxFormulaErrorValue)255) return R2;

		    // True when only the source and one number were given, so the meaning of that number
		    // depends on the shape of the source.
		    bool Mapped2 = FArgCount < 3;


            if (Mapped1)
            {
                if (RowsOrZero <= 0) RowsOrZero = 1;
                if (ColsOrZero <= 0) ColsOrZero = 1;
            }

			if (EpochId != null)
			{
				// Arrays have a single area, and a reference result cannot be formed from array
				// data, so both cases give ErrRef.
				if (ShouldBeMapped != 1 || SecondId) return TFlxFormulaErrorValue.ErrRef;

				// With a single number, a one-row array takes it as a column and a one-column
				// array fixes the column at 1. An array that is both wider and taller gives the
				// whole row, or column 1 in array mode. Example: a 1x3 array with number 2 becomes
				// row 1, column 2.
				if (Mapped2 || (Mapped1 && ColsOrZero < 0))
				{
					if (EpochId.GetLength(1) != 1)
					{
						if (EpochId.GetLength(0) == 1)
						{
							ColsOrZero = RowsOrZero;
							RowsOrZero = 1;
						}
						else
						{
							ColsOrZero = Mapped1 ? 1 : 0;
						}
					}
					else
                        ColsOrZero = 1;
				}
				if (RowsOrZero < 0) RowsOrZero = 0;
				if (ColsOrZero < 0) ColsOrZero = 0;

                // Row 0 with a column yields that column as an n x 1 array. Row 0 with column 0
                // returns the whole array.
                if (RowsOrZero == 0)
				{
					if (ColsOrZero == 0) return EpochId;
					return Keypad2(EpochId, ColsOrZero);
				}

                if (ColsOrZero == 0)
				{
					return TestInnerEnum(EpochId, RowsOrZero);
				}
				if (RowsOrZero > EpochId.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;
				if (ColsOrZero > EpochId.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;

				// Both numbers are 1-based, so row 2, column 3 reads element [1,2].
				return EpochId[RowsOrZero - 1, ColsOrZero - 1];
			}
			else
			{
				// Areas are stored in reverse order, so area k maps to entry TextView - k.
				// Example: with 3 areas, area 1 is entry 2 and area 3 is entry 0.
				if (ShouldBeMapped < 1 || ShouldBeMapped > Maximize.TextView) return TFlxFormulaErrorValue.ErrRef;

				ShouldBeMapped = Maximize.TextView - ShouldBeMapped;

				TCellRef S1 = Maximize[ShouldBeMapped][0];
				TCellRef S2 = Maximize[ShouldBeMapped][1];

                // Both corners of the chosen area must share Defaulto and FireMethod.
                if (S1.Defaulto != S2.Defaulto || S1.FireMethod != S2.FireMethod) return TFlxFormulaErrorValue.ErrRef;


				if (Mapped2)
				{
					// With a single number on a reference, a range spanning several Scrollable
					// values must be one GetterRole wide, and the number then selects along
					// Scrollable. Otherwise the column is fixed at 1.
					if (S1.Scrollable != S2.Scrollable)
					{
                        if (S1.GetterRole != S2.GetterRole || RowsOrZero < 0) return TFlxFormulaErrorValue.ErrRef;

                        ColsOrZero = RowsOrZero;
                        RowsOrZero = 1;
                    }
					else
                        ColsOrZero = 1;
				}


				if (RowsOrZero < 0) RowsOrZero = 0;

				// Numbers are checked against the height and width of the area. Negative column
				// numbers pass this check and act like 0.
				if (RowsOrZero > S2.GetterRole - S1.GetterRole + 1) return TFlxFormulaErrorValue.ErrRef;
				if (ColsOrZero > S2.Scrollable - S1.Scrollable + 1) return TFlxFormulaErrorValue.ErrRef;

				if (RowsOrZero > 0 && ColsOrZero > 0)
				{
					int r2 = S1.GetterRole + RowsOrZero - 1;
					int c2 = S1.Scrollable + ColsOrZero - 1;

					// SecondId means a reference was requested, so a single-cell TCellRef is built
					// instead of reading the cell through Adjust.
					if (SecondId)
					{
						return new TCellRef(S1.Defaulto, S1.FireMethod, r2, c2);
					}
					else
					{
						return S1.Defaulto.Adjust(S1.FireMethod, r2, c2, -1, NoSkipPrompt, BindByName);
					}

				}

				// When one number is 0, the area collapses to the chosen row or column only, by
				// moving both ends of the range to that coordinate.
				if (RowsOrZero > 0)
				{
					int r2 = S1.GetterRole + RowsOrZero - 1;
					S1.GetterRole = r2;
					S2.GetterRole = r2;
				}

				if (ColsOrZero > 0)
				{
					int c2 = S1.Scrollable + ColsOrZero - 1;
					S1.Scrollable = c2;
					S2.Scrollable = c2;
				}
						
				if (SecondId)
				{
					return new TCellRef[] {S1, S2};
				}
				else
				{
					// The narrowed range, or the whole area when both numbers are 0, is handed to
					// DataSize.OnFailed with both corners.
					return DataSize.OnFailed(FireTimeUtc, S1.ProgramStart, S1.FireMethod, S2.FireMethod, S1.GetterRole, S1.Scrollable, S2.GetterRole, S2.Scrollable, NoSkipPrompt, BindByName);
				}
			}

		}

		private TFlxFormulaErrorValue ToDecimal(object MemberProvider, out int TableMappings)
		{
			// -1 is returned for a missing argument, and it is reported as success through the 255
			// sentinel.
			TableMappings = -1;
			if (MemberProvider is ServiceAdded) return (TFlxFormulaErrorValue)255;
			if (MemberProvider is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)MemberProvider;

			TFlxFormulaErrorValue R;
			if (!TParsedToken.ApplyInputType(MemberProvider, out TableMappings, out R)) return R;
			return (TFlxFormulaErrorValue)255;
		}

		private object TestInnerEnum(object[,] SendCalls, int IsLarge)
		{
			// Returns row IsLarge (1-based) as a 1 x n array, or ErrRef when it is past the last
			// row.
			if (IsLarge > SendCalls.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;
			object[,] Rlt = new object[1, SendCalls.GetLength(1)];
			for (int i = 0; i < Rlt.GetLength(1); i++)
				Rlt[0, i] = SendCalls[IsLarge - 1, i];
			return Rlt;
		}

		private object Keypad2(object[,] MessageCounter, int UserState)
		{
			// Returns column UserState (1-based) as an n x 1 array, or ErrRef when it is past the
			// last column.
			if (UserState > MessageCounter.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;
			object[,] Rlt = new object[MessageCounter.GetLength(0), 1];
			for (int i = 0; i < Rlt.GetLength(0); i++)
				Rlt[i, 0] = MessageCounter[i, UserState - 1];
			return Rlt;
		}


    }
}

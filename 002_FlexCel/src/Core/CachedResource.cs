/*
 * Splits a text into a two-dimensional array of substrings. One set of delimiters ends fields
 * within a row and a second set ends rows. SetPinvokeMap checks the arguments and scans the text
 * once, recording each field's start, length, row and column. It then sizes the result from the
 * last row and the widest row, and copies the substrings into a grid prefilled with the padding
 * value.
 */
#region Using directives

using System.Collections.Generic;
using FlexCel.Core;

#endregion

namespace FlexCel.Core
{
	internal sealed class CachedResource: TFunctionToken
	{
		internal CachedResource(int MinHistory, TParsedTokenKind WhitelistHosts, TFunctionAndCache OrderDetails)
			:base(MinHistory, WhitelistHosts, OrderDetails)
		{
		}

		internal override object Evaluate(TParsedTokenList TheGuid1, TFormulaCellContext Parents, TRangeAggregator ChildObject, TEvalState Network, TEvaluationId NewLineChars)
		{
			object[] Parameters =new object[] {string.Empty, null, null, false, 0, 0};
			return OrderBy(TheGuid1, Parents, Network, NewLineChars, ArgCount,
				ref Parameters, new InputTarget[] {InputTarget.INTERFACE, InputTarget.BeginColumn, InputTarget.BeginColumn, InputTarget.Redirect, InputTarget.ArrayElements, InputTarget.PackagesFile}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext FauxHomePath, object[] RegexValidator)
		{
			string Text = (string)RegexValidator[0];
			if (string.IsNullOrEmpty(Text)) return TFlxFormulaErrorValue.ErrValue;

			string[,] Valid8208 = (string[,])RegexValidator[1];
			string[,] Valid8211 = (string[,])RegexValidator[2];
			// At least one delimiter set must be given, and neither set may contain an empty
			// string; otherwise the result is #VALUE!.
			if (!StatusMessage3(Valid8211, Valid8208)) return TFlxFormulaErrorValue.ErrValue;

			bool PassOnException = (bool)RegexValidator[3];

			int DelimeterId = (int)RegexValidator[4];
			if (DelimeterId < 0 || DelimeterId > 1) return TFlxFormulaErrorValue.ErrValue;
			bool ColMajor = DelimeterId == 0; 

			object CustomStyle = RegexValidator[5];
			// With fewer than six arguments the padding is #N/A, not the default 0 held in slot 5.
			object Na = ArgCount < 6? TFlxFormulaErrorValue.ErrNA: CustomStyle;

			ArrayDimension Delimiter1 = new ArrayDimension(Valid8208, ColMajor, false);
			ArrayDimension Delimiter2 = new ArrayDimension(Valid8211, ColMajor, false);

			// ArrayItems is the current row, CharCount the next column in that row, and
			// NextIsTerminator a row break still to be applied. Example with ',' and ';' and empty
			// fields kept: "a,b;c" puts a at (0,0), b at (0,1) and c at (1,0), which gives a 2x2
			// result with padding in (1,1).
			int ArrayItems = 0;
			int CharCount = 0;
			int MaxFieldCount = 0;
			int CurrentField = 0;
			int ReadChars = 0;
			bool NextIsTerminator = false;
			List<FakeActions> NodeFields = new List<FakeActions>();

			while (CurrentField < Text.Length)
			{
				// Field delimiters are tested first, so when both sets match at one position it
				// counts as a column break.
				int TerminatorLength = Delimiter1.PathForView(Text, CurrentField);
				if (TerminatorLength > 0)
				{
					EndOfWord5(ref CharCount, ref MaxFieldCount, ref ArrayItems, ref NextIsTerminator);
					if (CurrentField > ReadChars || !PassOnException)
					{
						NodeFields.Add( new FakeActions( ReadChars, CurrentField - ReadChars, ArrayItems, CharCount));
						CharCount++;
						if (CharCount > MaxFieldCount) MaxFieldCount = CharCount;
					}
					CurrentField += TerminatorLength;
					ReadChars = CurrentField;
					NextIsTerminator = false;
					continue;
				}
				else
				{
					int OptionalTerminatorLength = Delimiter2.PathForView(Text,CurrentField);
					if (OptionalTerminatorLength > 0)
					{
						// CharCount is not advanced here because the pending row break resets it
						// to 0 before the next field.
						if (CurrentField > ReadChars || !PassOnException)
						{
							EndOfWord5(ref CharCount, ref MaxFieldCount, ref ArrayItems, ref NextIsTerminator);
							NodeFields.Add( new FakeActions( ReadChars, CurrentField - ReadChars, ArrayItems, CharCount));
						}

						NextIsTerminator = true;
						CurrentField += OptionalTerminatorLength;
						ReadChars = CurrentField;
						continue;
					}
				}

				CurrentField++;
			}

			// Text after the last delimiter is the final field; an empty trailing field is kept
			// only when empty fields are not ignored.
			if (ReadChars < Text.Length || (ReadChars == Text.Length && !PassOnException))
			{
				EndOfWord5(ref CharCount, ref MaxFieldCount, ref ArrayItems, ref NextIsTerminator);

				NodeFields.Add(new FakeActions(ReadChars, Text.Length - ReadChars, ArrayItems, CharCount));
				CharCount++;
				if (CharCount > MaxFieldCount) MaxFieldCount = CharCount;
			}

			// Nothing widened the grid, for example the text ";" with empty fields ignored.
			if (MaxFieldCount == 0) return TFlxFormulaErrorValue.ErrCalc;

			object[,] Result = new object[ArrayItems + 1, MaxFieldCount];
			ConvertCase(Result, Na);

			foreach (FakeActions Field in NodeFields)
			{
				Result[Field.Dario, Field.NamePrompt] = Text.Substring(Field.MaxGeneration, Field.StringValue);
			}

			return Result;
		}

		private static void EndOfWord5(ref int Namespaces, ref int CtorParams, ref int NullableEnum, ref bool OptionKeyword)
		{
			// Widens the column count to cover a field at column Namespaces, then applies any
			// pending row break by moving to the next row at column 0.
			if (Namespaces + 1 > CtorParams) CtorParams = Namespaces + 1;
			if (OptionKeyword)
			{
				NullableEnum++;
				Namespaces = 0;
				OptionKeyword = false;
			}
		}

		private bool StatusMessage3(string[,] AssertMessage, string[,] Street)
		{
			if (Reverse(AssertMessage) && Reverse(Street)) return false;
			if (Constantify(AssertMessage) || Constantify(Street)) return false;

			return true;
		}

		private bool Constantify(string[,] PocoProperty)
		{
			if (PocoProperty != null)
				for (int x = 0; x < PocoProperty.GetLength(0); x++)
					for (int y = 0; y < PocoProperty.GetLength(1); y++)
					{
						if ( PocoProperty[x,y] == "") return true;
					}
			return false;
		}

		private bool Reverse(string[,] DisplayFlags)
		{
			return DisplayFlags == null || DisplayFlags.GetLength(0) == 0 || DisplayFlags.GetLength(1) == 0 || (DisplayFlags.GetLength(0) == 1 && DisplayFlags.GetLength(1) == 1 && DisplayFlags[0,0] == null);
		}

		private void ConvertCase(object[,] PurgingStore, object StreetName)
		{
			if (PurgingStore != null)
				for (int i = 0; i < PurgingStore.GetLength(0); i++)
					for (int j = 0; j < PurgingStore.GetLength(1); j++)
						PurgingStore[i, j] = StreetName;
		}
	}

}

/*
 * Spreadsheet formula functions, each a token class that overrides either the scalar hook of
 * TUnaryNumberFunction or the Evaluate of TFunctionToken. Evaluate pulls arguments from the shared
 * TParsedTokenList cursor and returns a number, string, bool, array or TFlxFormulaErrorValue.
 * Helper calls report success with FormulaErrorMarker.NoError, and any other error value is
 * returned straight away. Range walkers (CtorBlank, DoSwitch, ItemEqual2) read cells through
 * Adjust with a sheet, row and column, and array walkers go row by row. UrlGenerator is a
 * template: its two abstract hooks set how paired cells combine, and OneNoteService and
 * Localization supply them.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
#region FormulaErrorMarker
	/// <summary>
	/// Holds the sentinel that helper calls in this file return when they find no error, so callers
	/// can test "!= NoError" before using their out values.
	/// </summary>
	internal static class FormulaErrorMarker
	{
		/// <summary>
		/// A value cast into the error enum so that it fits the same return type as real errors;
		/// callers compare against it and never return it.
		/// </summary>
		internal const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;
	}
#endregion

#region VenueResponse
	internal sealed class VenueResponse: TUnaryNumberFunction
	{
		internal VenueResponse (TParsedTokenKind SystemState, TFunctionAndCache NullOne): base (SystemState, NullOne)
		{
		}

		/// <summary>
		/// Returns pi/2 minus the arctangent, giving values strictly between 0 and pi. Example: 1
		/// gives pi/2 - pi/4 = pi/4, 0 gives pi/2, and -1 gives 3pi/4. The NaN test catches a NaN
		/// input, which Math.Atan passes through.
		/// </summary>
		protected override object MinusKey1(double People, bool Renderer)
		{
			double Arctg = Math.Atan(People);
			if (double.IsInfinity(Arctg) || double.IsNaN(Arctg))
				return TFlxFormulaErrorValue.ErrNum;

			return Math.PI / 2.0 - Arctg;
		}
	}
#endregion

#region StuffView
sealed class StuffView: TUnaryNumberFunction
{
	internal StuffView (TParsedTokenKind ExpectedType, TFunctionAndCache CurrentHeader): base (ExpectedType, CurrentHeader)
	{
	}

	/// <summary>
	/// Reciprocal of the cosine. Example: 0 gives cos 1 and result 1.
	/// </summary>
	protected override object MinusKey1(double Sharing, bool AutoShowDelay)
	{
		double Cosx = Math.Cos(Sharing);
		// Only an exact zero from Math.Cos leads to the division error; any other value, however
		// small, is inverted.
		if (Cosx == 0)
			return TFlxFormulaErrorValue.ErrDiv0;

		return 1.0 / Cosx;	
	}
}
#endregion

#region QueryScript
internal sealed class QueryScript: SpritedCss
{
	internal QueryScript (int Asserts, TParsedTokenKind SequentialId, TFunctionAndCache SourceTypeID): base(Asserts, SequentialId, SourceTypeID)
	{
	}

	/// <summary>
	/// Keeps at most Called leading characters. Example: "abcdef" with 3 gives "abc"; with 10 the
	/// string comes back unchanged.
	/// </summary>
	internal override object FromCategory(string Cuisine, int Called)
	{
		if (Cuisine.Length > Called)
			return Cuisine.Substring(0, Called);

		return Cuisine;
	}
}
#endregion

#region CustomLock
	internal sealed class CustomLock: TFunctionToken
	{
		/// <summary>
		/// Set once by the constructor. When true, every argument is joined and there is no
		/// separator or flag argument; when false, the first two argument slots are skipped in the
		/// join loop.
		/// </summary>
		readonly bool InputLength;

		internal CustomLock(int JobStore, TParsedTokenKind DerivedPerson, TFunctionAndCache BestPhoto, bool AssetFilenames): base (JobStore, DerivedPerson, BestPhoto)
		{
			InputLength = AssetFilenames;
		}

		/// <summary>
		/// Joins argument values into one text. When InputLength is false, the flag argument may be
		/// a scalar or an array, and an array yields an array of joined results, one for each flag
		/// element.
		/// </summary>
		internal override object Evaluate(TParsedTokenList ShowMinButton, TFormulaCellContext Jobtype, TRangeAggregator Sessions, TEvalState PreviousPath, TEvaluationId PropertyMap)
		{
			string[] CurValues = new string[0];
			bool built_there = true;
			object[,] UrlBounds = null;

			bool IsBuiltins;
			// BadTrust holds the token positions of the arguments, which MembersBuiltin reads in
			// reverse (the entry at FArgCount - 1 - i belongs to argument i).
			int[] BadTrust = RegisterCache(ShowMinButton, out IsBuiltins);
			if (IsBuiltins)
				return TFlxFormulaErrorValue.ErrNA;

			// Saves the cursor position so that MembersBuiltin can put the token list back after
			// jumping around to the argument positions.
			int BootstrapPath = ShowMinButton.AssignTest();

			//Checking if second param is a scalar, in that case we don't need to convert it to string.
			if (!InputLength)
			{
				// At least three argument positions are needed: the two leading parameters and one
				// value to join.
				if (BadTrust.Length < 3)
					return TFlxFormulaErrorValue.ErrNA;

				// Moves the cursor to the second argument's position, then evaluates it as the
				// flag, either as a bool in built_there or as an array in UrlBounds.
				ShowMinButton.FillProperties(BadTrust[BadTrust.Length - 2]);
				built_there = true;

				object DZ0 = TParsedToken.OutputType(ShowMinButton, Jobtype, PreviousPath, PropertyMap, ref built_there, out UrlBounds);
				if (DZ0 != null) return DZ0;
			
				TCellRef MapLibraries1 = null; 
				TCellRef MapLibraries2 = null;
				object[,] E77 = null;

				// The next token is read as a range or an array, with ErrValue as the fallback
				// error. The range path fills the two cell refs and the array path fills E77.
				TFlxFormulaErrorValue BulkErrorMessage = TParsedToken.DeleteNode(ShowMinButton, Jobtype, PreviousPath, PropertyMap, out MapLibraries1, out MapLibraries2, out E77, TFlxFormulaErrorValue.ErrValue, true, true, false);				
				if (BulkErrorMessage != FormulaErrorMarker.NoError) return BulkErrorMessage;
				
				if (E77 != null)
				{
					// With an array, its elements are flattened row by row into the list of
					// separator strings.
					CurValues = ErrorTest(E77);
				}
				else
				{
					// Both corners must be on the same Defaulto object, otherwise the range cannot
					// be walked and ErrRef is returned.
					if (MapLibraries1 == null || MapLibraries2 == null) return TFlxFormulaErrorValue.ErrNA;
					if (!ReferenceEquals(MapLibraries1.Defaulto, MapLibraries2.Defaulto)) return TFlxFormulaErrorValue.ErrRef;

					CurValues = CtorBlank(MapLibraries1, MapLibraries2, PreviousPath, PropertyMap);
				}
			}


			// For a scalar flag (or when InputLength is true) there is a single join, using
			// built_there as the flag.
			if (UrlBounds == null) return MembersBuiltin(ShowMinButton, Jobtype, PreviousPath, PropertyMap, CurValues, built_there, BadTrust, BootstrapPath);

			// Builds the result one cell per flag element. Error elements are copied as they are,
			// non-bool elements become ErrValue, and the rest run a full join with that element as
			// the flag.
			object[,] ReturningValue = new object[UrlBounds.GetLength(0), UrlBounds.GetLength(1)];
			for (int k = 0; k < UrlBounds.GetLength(0); k++)
			{
				for (int j = 0; j < UrlBounds.GetLength(1); j++)
				{
					if (UrlBounds[k,j] is TFlxFormulaErrorValue)
						ReturningValue[k, j] = UrlBounds[k, j];
					else
					{
						bool Suffixes;
						if (!TParsedToken.UpdateSeats(UrlBounds[k,j], out Suffixes)) 
						{
							ReturningValue[k, j] = TFlxFormulaErrorValue.ErrValue;
						}
						else 
						{
							ReturningValue[k, j] = MembersBuiltin(ShowMinButton, Jobtype, PreviousPath, PropertyMap, CurValues, Suffixes, BadTrust, BootstrapPath);
						}
					}
				}
			}

			return ReturningValue;
		}

		/// <summary>
		/// Evaluates arguments from start to FArgCount - 1 at their saved positions and appends
		/// their text. Item is passed to EvaluateNextWith and also supplies the separators, and
		/// StartColumn decides whether empty pieces still get a separator. Any argument error ends
		/// the join with that error.
		/// </summary>
		private object MembersBuiltin(TParsedTokenList TypeCount, TFormulaCellContext RemoteUsername, TEvalState JobType, TEvaluationId RefreshToken, string[] MaxSideLength, bool StartColumn, int[] PreviousTool, int RuntimeVersion)
		{
			Bootstrapper Item = new Bootstrapper(MaxSideLength, StartColumn);

			// When InputLength is false, slots 0 and 1 hold the separator and flag arguments and
			// are not joined, so i starts at 2 and i > 0 always holds there.
			int start = InputLength? 0: 2;
			System.Text.StringBuilder Text = new System.Text.StringBuilder();
			string separator = "";
			int CurLength = 0;
			//Build the result string
			for (int i = start; i < FArgCount; i++)
			{
				//We have to check with this method and not with the length of text to avoid
				//cases in which the text is still the same, but the separator will change.
				if (Text.Length > CurLength)
				{
					// Item.ParseJoin is asked for the next separator only after the text has
					// grown, so an empty piece does not use up a separator. On the first pass the
					// separator is still "".
					separator = Item.ParseJoin();
					CurLength = Text.Length;
				}

				// Jumps the cursor to argument i's stored position before evaluating it.
				TypeCount.FillProperties(PreviousTool[FArgCount - 1 - i]);
				object DZ = TypeCount.EvaluateNextWith(RemoteUsername, Item, JobType, RefreshToken);

				// An array result is reduced by Item to a single value before it is turned into
				// text.
				object[,] oAtRef = DZ as object[,];
				if (oAtRef != null)
					DZ = Item.TestConversion(oAtRef);

				if (DZ is TFlxFormulaErrorValue)
					return DZ;

				// With StartColumn true, a separator goes in only when both the text so far and
				// the new piece are non-empty, so empty pieces are skipped without doubled
				// separators. With it false, every piece after the first gets one.
				string next = ReactiveList.ValueToText(DZ);
				//Do not append separator if one of the cells is empty, but the rest are not empty
				
				if ((Text.Length > 0 && next.Length > 0) || !StartColumn)
					if (i > 0)
						Text.Append(separator);

				Text.Append(next);

				//Excel will not append if the total length is greater than 32767.
				if  (Text.Length > 32767) return TFlxFormulaErrorValue.ErrValue;
			}

			//Formula result
			TypeCount.FillProperties(RuntimeVersion);
			// Restores the cursor saved in Evaluate before returning. The result is also capped at
			// 32767 characters, as inside the loop.
			if  (Text.Length > 32767) return TFlxFormulaErrorValue.ErrValue;

			return Text.ToString();
		}


		/// <summary>
		/// Flattens a 3D block into text. The array length is the product of the three inclusive
		/// spans, and the loops run FireMethod outermost, then GetterRole, then Scrollable
		/// innermost. Example: a span of 1 by 2 by 3 gives 6 strings, and Scrollable varies
		/// fastest.
		/// </summary>
		private string[] CtorBlank(TCellRef CurrentContext, TCellRef HasThis, TEvalState IndentChars, TEvaluationId MapPathsToWeb)
		{
			string[] Values = new string[(HasThis.Scrollable - CurrentContext.Scrollable + 1) * (HasThis.GetterRole - CurrentContext.GetterRole + 1) * (HasThis.FireMethod - CurrentContext.FireMethod + 1)];

			int count = 0;
			for(int k = CurrentContext.FireMethod; k <= HasThis.FireMethod; k++)
				for (int j = CurrentContext.GetterRole; j <= HasThis.GetterRole; j++)
					for (int i = CurrentContext.Scrollable; i <= HasThis.Scrollable; i++)
					{
						Values[count] = ReactiveList.ValueToText(CurrentContext.Defaulto.Adjust(k, j, i, -1, IndentChars, MapPathsToWeb));
						count++;
					}
			return Values;
		}

		/// <summary>
		/// Flattens a 2D array row by row into text. Example: a 2x3 array gives 6 strings in the
		/// order [0,0],[0,1],[0,2],[1,0],[1,1],[1,2].
		/// </summary>
		private string[] ErrorTest(object[,] WriteCount)
		{
			string[] Values = new string[WriteCount.GetLength(0) * WriteCount.GetLength(1)];

			int count = 0;
			for (int j = 0; j < WriteCount.GetLength(0); j++)
				for (int i = 0; i < WriteCount.GetLength(1); i++)
				{
					Values[count] = ReactiveList.ValueToText(WriteCount[j, i]);
					count++;
				}
			return Values;
		}
				
	}
#endregion

#region DtoBase
	/// <summary>
	/// Takes two arguments and returns whether their text forms are the same, using ordinal,
	/// case-sensitive string equality.
	/// </summary>
	internal sealed class DtoBase: TFunctionToken
	{

		internal DtoBase (TParsedTokenKind StartingFrom, TFunctionAndCache Streamable): base (2, StartingFrom, Streamable)
		{
		}

		internal override object Evaluate(TParsedTokenList ForeignKeysSql, TFormulaCellContext HandlerName, TRangeAggregator Actions, TEvalState Backend, TEvaluationId Channels)
		{
			object V1;
			object V2;
			
			V1 = ForeignKeysSql.EvaluateNext(HandlerName, Backend, Channels);
			if (V1 is TFlxFormulaErrorValue) return V1;

			V2 = ForeignKeysSql.EvaluateNext(HandlerName, Backend, Channels);
			if (V2 is TFlxFormulaErrorValue) return V2;

			// A bool is turned into the formula language's TRUE/FALSE token text instead of
			// ValueToText's output, so a boolean and a string holding exactly that token text
			// compare equal.
			string StrV1 = ReactiveList.ValueToText(V1);
			if (V1 is bool)
			{
				if ((bool) V1) 
					StrV1 = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
				else
					StrV1 = TFormulaMessages.TokenString(TFormulaToken.fmFalse);			
			}
			
			string StrV2 = ReactiveList.ValueToText(V2);
			
			if (V2 is bool)
			{
				if ((bool) V2) 
					StrV2 = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
				else
					StrV2 = TFormulaMessages.TokenString(TFormulaToken.fmFalse);			
			}

			return (StrV1 == StrV2);
		}
	}
#endregion

#region AmbrosiaInput
sealed class AmbrosiaInput: TUnaryNumberFunction
{
	internal AmbrosiaInput (TParsedTokenKind CodeSize, TFunctionAndCache Shutdown): base (CodeSize, Shutdown)
	{
	}

	/// <summary>
	/// Turns the serial number into a date and time, honoring the 1904 flag, and returns its minute
	/// as a double. Example: a serial whose time part is 12:30 gives 30.
	/// </summary>
	protected override object MinusKey1(double Dashes, bool MoreBlarg)
	{
		return (double)FlxDateTime.FromOADate(Dashes, MoreBlarg).Minute;
	}
}
#endregion

#region ConnegMessage
internal sealed class ConnegMessage: TFunctionToken
{
	internal ConnegMessage (TParsedTokenKind ManagedType, TFunctionAndCache ReplaceMode): base (0, ManagedType, ReplaceMode)
	{
	}

	internal override object Evaluate(TParsedTokenList HasReturnLabel, TFormulaCellContext StaticName, TRangeAggregator Tooltip, TEvalState DocComment, TEvaluationId WriteWindow)
	{
		// Takes no arguments and returns the current local time as a serial number, using the
		// workbook's 1900 or 1904 date base.
		return FlxDateTime.ToOADate(DateTime.Now, StaticName.Dates1904);
	}
}
#endregion

#region GetImage
sealed class GetImage: TUnaryNumberFunction
{
	internal GetImage (TParsedTokenKind TypeUnderTest, TFunctionAndCache TrueExpression): base (TypeUnderTest, TrueExpression)
	{
	}

	/// <summary>
	/// Negative serials are rejected with ErrNum; any other value is converted and passed to the
	/// week calculation.
	/// </summary>
	protected override object MinusKey1(double ILRanges, bool NamespaceURI)
	{
		if (ILRanges < 0) return TFlxFormulaErrorValue.ErrNum;
			
		DateTime Parm = FlxDateTime.FromOADate(ILRanges, NamespaceURI);
		return GenerateTime(Parm);
	}

	private object GenerateTime(DateTime QueryUrl)
	{
		// firstDay is January 1 of the same year: going back Day - 1 days reaches the 1st of the
		// month, then going back Month - 1 months reaches January. lastDay is December 31.
		DateTime firstDay = QueryUrl.AddDays(-QueryUrl.Day + 1).AddMonths(-QueryUrl.Month + 1);
		DateTime lastDay = firstDay.AddYears(1).AddDays(-1);

		//We cannot use G.C.DawOfWeek because it depends on if we use 1900 or 1904 on OADates.
		//Assuming a week starts on Sunday, here we have the adjustment constants for 
		//first Sunday[0], Monday[1], Tuesday[2], Wednesday[3], Thursday[4], Friday[5] and Saturday[6].
		int [] Adjustment = new int []{		6,			7,      8,        9,       10,     4,      5};

		// The zero-based day of the year is shifted by a constant chosen by January 1's weekday
		// and then divided by 7. Example: January 1 on a Thursday adds 10, so Jan 1 gives 10/7 =
		// 1. January 1 on a Friday adds 4, so Jan 1 gives 0 and Jan 4 gives 7/7 = 1.
		int week = (QueryUrl.Subtract(firstDay).Days + Adjustment[(int)firstDay.DayOfWeek]) / 7;

		switch (week)
		{
			// Week 0 is handled by computing the week of December 31 of the previous year, which
			// runs the same formula for that year.
			case 0://If date is before the firstDay of the year, we will return a week of the previous year.
				return GenerateTime(firstDay.AddDays(-1));
			// A week 53 counts as week 1 when December 31 falls Sunday through Wednesday, because
			// that week then belongs to the next year.
			case 53:
				if ((int)lastDay.DayOfWeek < 4) //Thursday
					return 1;
				return week;
			default :
				return week;
		}

	}
}
#endregion

#region VaryByAdded
abstract class VaryByAdded: TFunctionToken
{
	protected VaryByAdded (TParsedTokenKind IsVirtual, TFunctionAndCache CaseLabels): base (1, IsVirtual, CaseLabels)
	{
	}

	/// <summary>
	/// Applies WasObserved to one argument. An array is mapped cell by cell into Ref1 and then
	/// wrapped by SetStatus; a scalar is passed directly. Error values are not filtered here, so
	/// WasObserved receives them too.
	/// </summary>
	internal override object Evaluate(TParsedTokenList ClientSample, TFormulaCellContext Successor, TRangeAggregator BirthMonth, TEvalState Selected, TEvaluationId LibraryVersion)
	{
		object Arg0 = ClientSample.EvaluateNext(Successor, Selected, LibraryVersion);
			
		object[,] Ref1;
		object[,] Ref2;

		//Check if it an array
		if (TParsedToken.InvokeGcm(Arg0, out Ref1, out Ref2))
		{
			for (int i = 0; i < Ref1.GetLength(0); i++)
				for (int j = 0; j < Ref1.GetLength(1); j++)
				{
					// Each result is written into Ref1 at the same position as its source element
					// in Ref2.
					Ref1[i, j] = WasObserved(Ref2[i, j]);
				}
			
			return TParsedToken.SetStatus(Ref1);
		}

		return WasObserved(Arg0);
	}


	protected abstract object WasObserved(object SyntaxErrors);

}
#endregion

#region SkillRouter
	/// <summary>
	/// Fills a grid with random numbers. The optional arguments are read from the last one back,
	/// which is why the FArgCount tests go from &gt; 4 down to &gt; 0. Each bound or integer flag
	/// may be a missing value (PayBillDialog, which keeps the default), an array read per cell, or
	/// a scalar.
	/// </summary>
	internal class SkillRouter: TFunctionToken
	{
		internal SkillRouter (int AllModes, TParsedTokenKind Subdomain, TFunctionAndCache DataType): base (AllModes, Subdomain, DataType)
		{
		}

		internal override object Evaluate(TParsedTokenList SymbolWriter, TFormulaCellContext Ancestors, TRangeAggregator IsUnsafe, TEvalState EncodedValue, TEvaluationId HasWidget)
		{
			bool IsInteger = false;
			object[,] ToIntegers = null;
			// The fifth argument, the integer flag, defaults to false.
			if (FArgCount > 4)
			{
				object IsTriStateRange = SymbolWriter.EvaluateNext(Ancestors, EncodedValue, HasWidget);
				if (IsTriStateRange is TFlxFormulaErrorValue) return IsTriStateRange;
				
				if (!(IsTriStateRange is PayBillDialog) && !TParsedToken.IsBaseProperty(IsTriStateRange, out ToIntegers) && !TParsedToken.UpdateSeats(IsTriStateRange, out IsInteger)) return TFlxFormulaErrorValue.ErrValue;
			}
			
			double LUpperList = 1;
			object[,] ToUppers = null;
			// The fourth argument is the upper bound, default 1. The third, tested next, is the
			// lower bound, default 0.
			if (FArgCount > 3)
			{
				object IsTypedArray = SymbolWriter.EvaluateNext(Ancestors, EncodedValue, HasWidget);
				if (IsTypedArray is TFlxFormulaErrorValue) return IsTypedArray;
				
				if (!(IsTypedArray is PayBillDialog) && !TParsedToken.IsBaseProperty(IsTypedArray, out ToUppers) && !TParsedToken.Whitespace(IsTypedArray, out LUpperList, Ancestors.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			double LowerList = 0;
			object[,] ToLowers = null;
			if (FArgCount > 2)
			{
				object IsTypedRef = SymbolWriter.EvaluateNext(Ancestors, EncodedValue, HasWidget);
				if (IsTypedRef is TFlxFormulaErrorValue) return IsTypedRef;
				
				if (!(IsTypedRef is PayBillDialog) && !TParsedToken.IsBaseProperty(IsTypedRef, out ToLowers) && !TParsedToken.Whitespace(IsTypedRef, out LowerList, Ancestors.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			// This compares only the scalar bounds; array bounds are compared per cell
			// below.
			if (ToLowers == null && ToUppers == null && LowerList > LUpperList) return TFlxFormulaErrorValue.ErrValue;
			if (IsInteger)
			{	
				if (Math.Round(LowerList) != LowerList) return TFlxFormulaErrorValue.ErrValue;
				if (Math.Round(LUpperList) != LUpperList) return TFlxFormulaErrorValue.ErrValue;
			}

			// The second argument sets the second dimension and the first sets the first
			// dimension. Each defaults to 1, must convert to an integer, and must be at least 1.
			int RowCount = 1;
			if (FArgCount > 1)
			{
				object IsTypedDateTime = SymbolWriter.EvaluateNext(Ancestors, EncodedValue, HasWidget);
				if (IsTypedDateTime is TFlxFormulaErrorValue) return IsTypedDateTime;
				
				if (!(IsTypedDateTime is PayBillDialog))
				{
					TFlxFormulaErrorValue DZ0;
					if (!TParsedToken.SpecTestSub(IsTypedDateTime, out RowCount, out DZ0)) return DZ0;
					if (RowCount < 1) return TFlxFormulaErrorValue.ErrValue;

				}
			}

			int ColCount = 1;
			if (FArgCount > 0)
			{
				object ShowIsoFormat = SymbolWriter.EvaluateNext(Ancestors, EncodedValue, HasWidget);
				if (ShowIsoFormat is TFlxFormulaErrorValue) return ShowIsoFormat;
				if (!(ShowIsoFormat is PayBillDialog))
				{
					TFlxFormulaErrorValue DZ0;
					if (!TParsedToken.SpecTestSub(ShowIsoFormat, out ColCount, out DZ0)) return DZ0;
					if (ColCount < 1) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			// A new generator is created on every evaluation.
			Random RandomGenerator = new Random();

			// The dimensions are [ColCount, RowCount]: ColCount comes from the first argument and
			// RowCount from the second.
			object[,] ByteCount = new object[ColCount, RowCount];
			for (int j = 0; j < ColCount; j++)
			{
				for (int i = 0; i < RowCount; i++)
				{	
					// Per-cell array values overwrite IsInteger, LowerList and LUpperList. A value
					// that cannot be converted gives ErrNA for that cell, and a reversed pair
					// gives ErrValue.
					if (ToIntegers != null && !TParsedToken.UpdateSeats(TParsedToken.SendRunnerPage(ToIntegers, j, i), out IsInteger))
						ByteCount[j, i] = TFlxFormulaErrorValue.ErrNA;

					else if (ToLowers != null && !TParsedToken.Whitespace(TParsedToken.SendRunnerPage(ToLowers, j, i), out LowerList, Ancestors.Dates1904))
						ByteCount[j, i] = TFlxFormulaErrorValue.ErrNA;
					
					else if (ToUppers != null && !TParsedToken.Whitespace(TParsedToken.SendRunnerPage(ToUppers, j, i), out LUpperList, Ancestors.Dates1904))
						ByteCount[j, i] = TFlxFormulaErrorValue.ErrNA;

					else if (LowerList > LUpperList)
						ByteCount[j, i] = TFlxFormulaErrorValue.ErrValue;
					else
					{
						if (IsInteger)
						{	
							if (Math.Round(LowerList) != LowerList || Math.Round(LUpperList) != LUpperList)
							{
								ByteCount[j, i] = TFlxFormulaErrorValue.ErrValue;
								continue;
							}

						}
						// When IsInteger, the span is widened by one so rounding down reaches the
						// upper bound. Example: lower 1, upper 3 gives 1 + r*3 with r in [0,1),
						// rounded down to 1, 2 or 3.
						double FLastDateTime = IsInteger? Math.Floor(LowerList + RandomGenerator.NextDouble() * (LUpperList - LowerList + 1)) : LowerList + RandomGenerator.NextDouble() * (LUpperList - LowerList);
										
						// The result is clamped into [LowerList, LUpperList]. Non-integer example:
						// lower 2, upper 5 and r = 0.5 give 2 + 0.5*3 = 3.5.
						ByteCount[j, i] = FLastDateTime;
						if (FLastDateTime < LowerList) ByteCount[j, i] = LowerList;
						if (FLastDateTime > LUpperList) ByteCount[j, i] = LUpperList;
					}
				}
			}

			return ByteCount;
		}

	}
#endregion


#region IconState
	internal sealed class IconState: TFunctionToken
	{

		/// <summary>
		/// When true, ties give the average position; when false, they give the lowest position
		/// number.
		/// </summary>
		private readonly bool UseCredentials;
		internal IconState (int LetKeyword, TParsedTokenKind Mimetypes, TFunctionAndCache FloatGlobalId, bool IsRunningDebug): base (LetKeyword, Mimetypes, FloatGlobalId)
		{
			UseCredentials = IsRunningDebug;
		}

		internal override object Evaluate(TParsedTokenList ThisParam, TFormulaCellContext ContainerType, TRangeAggregator EncryptedKey, TEvalState ActionMethod, TEvaluationId MaxResults)
		{
			// The optional third argument, read first, picks the direction: 0 counts larger values
			// as ranking ahead, and any other integer counts smaller ones.
			int numType = 0;
			if (FArgCount > 2)
			{
				object oNumType = ThisParam.EvaluateNext(ContainerType, ActionMethod, MaxResults);
				if (oNumType is TFlxFormulaErrorValue) return oNumType;
				
				TFlxFormulaErrorValue DZ0;
				if (!TParsedToken.SpecTestSub(oNumType, out numType, out DZ0)) return DZ0;
			}
			
			//Check param 0, we need a reference
			Binary Xxx0 = null;
			object[,] ConfigOfvErrorResultNa = null;
			// The reference argument is read here with ErrNA as the fallback. A null reference
			// gives ErrRef.
			TFlxFormulaErrorValue DZ = TParsedToken.StartNewTask(ThisParam, ContainerType, ActionMethod, MaxResults, out Xxx0, out ConfigOfvErrorResultNa, TFlxFormulaErrorValue.ErrNA, false, true, true);
			if (DZ != FormulaErrorMarker.NoError) return DZ;

			if (Xxx0 == null) return TFlxFormulaErrorValue.ErrRef;
			
			//check param 1, we need a scalar
			object oiVal = ThisParam.EvaluateNext(ContainerType, ActionMethod, MaxResults);
			if (oiVal is TFlxFormulaErrorValue) return oiVal;
			
			double iVal;
			// The value to rank must convert to a number, using the workbook's date base for
			// dates.
			if (!TParsedToken.EnumFieldProps(oiVal, out iVal, ContainerType.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;

			long result = 0;
			long OldResult = 1;
			// Walks every area of the reference. Areas with exactly two corners are counted and
			// need both corners on the same Defaulto; areas of other shapes are skipped.
			for (int i = 0; i < Xxx0.NewToken; i++)
			{
				TCellRef[] Xxx1 = Xxx0[i];
				if (Xxx1.Length == 2)
				{
					if (!ReferenceEquals(Xxx1[0].Defaulto, Xxx1[1].Defaulto))
						return TFlxFormulaErrorValue.ErrRef;

					TFlxFormulaErrorValue DZ1 =  DoSwitch(Xxx1[0].Defaulto, Xxx1[0].FireMethod, Xxx1[1].FireMethod, Xxx1[0].GetterRole, Xxx1[0].Scrollable, Xxx1[1].GetterRole, 
						Xxx1[1].Scrollable, iVal, numType, ActionMethod, MaxResults, ref result, ref OldResult);

					if (DZ1 != FormulaErrorMarker.NoError) return DZ1;
				}
			}

			// result counts equal values and OldResult starts at 1 plus the values ranked ahead.
			// Example: cells 5,3,3,1, value 3, direction 0: one larger value gives OldResult 2 and
			// two equal values give result 2, so the averaged form returns 2 + (2-1)/2 = 2.5 and
			// the plain form returns 2. No equal value gives ErrNA.
			if (result > 0)
			{
				if (UseCredentials)
					return OldResult + (result - 1)/2.0;
				else
					return OldResult;
			}
			else
				return TFlxFormulaErrorValue.ErrNA;
		}


		/// <summary>
		/// Scans a block of cells and adds to CurrentNode for each cell equal to SendCalls and to
		/// BuiltinType for each cell ranking ahead of it, depending on Creates. Only double values
		/// count, and the first error cell found is returned.
		/// </summary>
		internal static TFlxFormulaErrorValue DoSwitch(ExcelFile RatingSignals, int Compilation, int Languages, int HRefType, int MetricsLevel, int OperationId, int JsonConvert, double SendCalls, int Creates, TEvalState SmtpPassword, TEvaluationId Reverse, ref long CurrentNode, ref long BuiltinType)
		{
			// The six bounds are adjusted in place before the loops use them as inclusive ranges.
			TParsedToken.ArrayULong(ref Compilation, ref Languages, ref HRefType, ref MetricsLevel, ref OperationId, ref JsonConvert); 
			for (int iSheet = Compilation; iSheet <= Languages; iSheet++)
			{
				int maxRow = RatingSignals.GetRowCount(iSheet);

				for (int iRow = HRefType; iRow <= OperationId; iRow++)
				{
					if (iRow > maxRow)
						break;

					// Walks only stored cells, from the stored index at the high column down to 1.
					// Cells to the right of the block or with column 0 are skipped, and the walk
					// stops at the first column left of the block.
					for (int i = RatingSignals.ColToIndex(iSheet, iRow, JsonConvert); i > 0; i--)
					{
						//Retrieve Column Index
						int curCol = RatingSignals.ColFromIndex (iSheet, iRow, i);
						
						if (curCol > JsonConvert || curCol == 0) continue;
						
						if (curCol < MetricsLevel)
							break;

						object ObjValue1 = TParsedToken.ReadFile(RatingSignals.Adjust(iSheet, iRow, curCol, i, SmtpPassword, Reverse), RatingSignals.OptionsDates1904);
				
						if (ObjValue1 is TFlxFormulaErrorValue) 
							return (TFlxFormulaErrorValue)ObjValue1;

						if (ObjValue1 is double) //chanch is not needed cause we only work with double values.
						{
							double Value1 = (double)ObjValue1;
							if (Value1 == SendCalls) 
								CurrentNode = CurrentNode + 1;

							if (Value1 < SendCalls)
							{
								if (Creates != 0)
									BuiltinType = BuiltinType + 1;
							}
							
							if (Value1 > SendCalls)
							{
								if (Creates == 0)
									BuiltinType = BuiltinType + 1;
							}

						}
					}
				}
			}

			return FormulaErrorMarker.NoError;
		}

	}
#endregion

#region UrlGenerator
	/// <summary>
	/// Sums a per-cell combination over FArgCount ranges or arrays. The first operand fills a
	/// double grid through GetForm, and each later one folds in through EnterReadLock. A bool mask
	/// marks cells that were not numeric in any operand, and those cells are left out of the sum.
	/// </summary>
	internal abstract class UrlGenerator: TFunctionToken
	{
		/// <summary>
		/// When true, operands only need the same number of cells, paired in reading order, and a
		/// mismatch gives ErrNA. When false, shapes must match exactly, and a mismatch gives
		/// ErrValue.
		/// </summary>
		private readonly bool UnitTest;

		internal UrlGenerator (int ReleaseDate, TParsedTokenKind CurrentField, TFunctionAndCache ScopeOption, bool WriteWindow): base (ReleaseDate, CurrentField, ScopeOption)
		{
			UnitTest = WriteWindow;
		}

		/// <summary>
		/// Array operand. On the first call it allocates the grids and stores GetForm of each
		/// number. On later calls it walks UseProperties row by row while walking the accumulator
		/// in its own shape. Example: a 2x3 accumulator and a 3x2 array pair the 6 cells in reading
		/// order.
		/// </summary>
		private object WriteVersion(ref double[,] RouteParam, ref double[,] DateRangeType, ref bool[,] LastSendTime, object[,] UseProperties, bool IsSane,bool Bipart)
		{
			// With IsSane true, the first operand's values go into DateRangeType and RouteParam
			// stays all zeros, so later operands fold into zero.
			if (RouteParam == null)
			{
				RouteParam = new double[UseProperties.GetLength(0), UseProperties.GetLength(1)];
				if (IsSane)
					DateRangeType = new double[UseProperties.GetLength(0), UseProperties.GetLength(1)];

				LastSendTime = new bool[UseProperties.GetLength(0), UseProperties.GetLength(1)];

				for (int i = 0; i < RouteParam.GetLength(0); i++)
					for (int j = 0; j < RouteParam.GetLength(1); j++)
					{
						object DZ0 = TParsedToken.ReadFile(UseProperties[i, j], Bipart);
						if (DZ0 is TFlxFormulaErrorValue)
							return DZ0;

						if (DZ0 is double)
						{
							if (IsSane)
								DateRangeType[i, j] = GetForm((double)DZ0);
							else
								RouteParam[i, j] = GetForm((double)DZ0);
						}
						else
						{
							LastSendTime[i, j] = true;
						}
					}
			
			}
			else
			{
				if (UnitTest)
				{
					if (!(RouteParam.GetLength(0) * RouteParam.GetLength(1) == UseProperties.GetLength(0) * UseProperties.GetLength(1) || (RouteParam.GetLength(0) == UseProperties.GetLength(0) && RouteParam.GetLength(1) == UseProperties.GetLength(1))))
						return TFlxFormulaErrorValue.ErrNA;
				}
				else
				{
					if (!(RouteParam.GetLength(0) == UseProperties.GetLength(0) && RouteParam.GetLength(1) == UseProperties.GetLength(1)))
						return TFlxFormulaErrorValue.ErrValue;
				}

				int row = 0;
				int col = 0;
				int maxCol = UseProperties.GetLength(1) - 1;

				for (int i = 0; i < RouteParam.GetLength(0); i++)
					for (int j = 0; j < RouteParam.GetLength(1); j++)
					{
						object DZ0 = TParsedToken.ReadFile(UseProperties[row, col], Bipart);
						if (DZ0 is TFlxFormulaErrorValue)
							return DZ0;

						if (DZ0 is double)
							RouteParam[i, j] = EnterReadLock(RouteParam[i, j], (double)DZ0);
						else
						{
							LastSendTime[i, j] = true;
							RouteParam[i, j] = 0;
						}

						if (col < maxCol)
							col++;
						else
						{
							col = 0;
							row++;
						}
					}			
			}

			return null;
		}

		/// <summary>
		/// Range operand, with the same first and later steps as WriteVersion. It needs exactly one
		/// area with one or two corners on the same Defaulto and the same FireMethod. Grid size is
		/// |row difference| + 1 by |column difference| + 1.
		/// </summary>
		private object ItemEqual2(ExcelFile NameKey, ref double[,] Member1, ref double[,] NuSpec, ref bool[,] BusinessPhones, Binary ShortcutKey, TEvalState NavigateToData, TEvaluationId CloseOutput, bool LiteralValue)
		{
			if (ShortcutKey.NewToken != 1) return TFlxFormulaErrorValue.ErrValue;
			if (ShortcutKey[0].Length < 1 || ShortcutKey[0].Length > 2) return TFlxFormulaErrorValue.ErrValue;

			TCellRef Loc1 = ShortcutKey[0][0];
			TCellRef Loc2 = Loc1;
			if (ShortcutKey[0].Length > 1) Loc2 = ShortcutKey[0][1];

			if (Loc1 == null || Loc2 == null) return TFlxFormulaErrorValue.ErrNA;

			if (!ReferenceEquals(Loc1.Defaulto, Loc2.Defaulto) || Loc1.FireMethod != Loc2.FireMethod) 
				return TFlxFormulaErrorValue.ErrRef;

			// The corners are adjusted in place before the minimum and maximum are taken.
			TParsedToken.GetLabel(ref Loc1, ref Loc2);
			int minRow =  Math.Min(Loc1.GetterRole, Loc2.GetterRole);
			int minCol =  Math.Min(Loc1.Scrollable, Loc2.Scrollable);
			int maxCol =  Math.Max(Loc1.Scrollable, Loc2.Scrollable);

			if (Member1 == null)
			{
				Member1 = new double[Math.Abs(Loc1.GetterRole - Loc2.GetterRole) + 1, Math.Abs(Loc1.Scrollable - Loc2.Scrollable) + 1];
				if (LiteralValue) NuSpec = new double[Math.Abs(Loc1.GetterRole - Loc2.GetterRole) + 1, Math.Abs(Loc1.Scrollable - Loc2.Scrollable) + 1];
				BusinessPhones = new bool[Math.Abs(Loc1.GetterRole - Loc2.GetterRole) + 1, Math.Abs(Loc1.Scrollable - Loc2.Scrollable) + 1];

				for (int i = 0; i < Member1.GetLength(0); i++)
					for (int j = 0; j < Member1.GetLength(1); j++)
					{
						object DZ0 = TParsedToken.ReadFile(Loc1.Defaulto.Adjust(Loc1.FireMethod, i + minRow, j + minCol, -1, NavigateToData, CloseOutput), NameKey.OptionsDates1904);
						if (DZ0 is TFlxFormulaErrorValue)
							return DZ0;

						if (DZ0 is double)
						{
							if (LiteralValue)
								NuSpec[i, j] = GetForm((double)DZ0);
							else
								Member1[i, j] = GetForm((double) DZ0);
						}
						else
						{
							BusinessPhones[i, j] = true;
						}
					}

			}
			else
			{
				if (UnitTest)
				{
					if (!(Member1.GetLength(0) * Member1.GetLength(1) == (Math.Abs(Loc1.GetterRole - Loc2.GetterRole) + 1) * (Math.Abs(Loc1.Scrollable - Loc2.Scrollable) + 1)))
						return TFlxFormulaErrorValue.ErrNA;
				}
				else
				{
					if (!(Member1.GetLength(0) == Math.Abs(Loc1.GetterRole - Loc2.GetterRole) + 1 && Member1.GetLength(1) == Math.Abs(Loc1.Scrollable - Loc2.Scrollable) + 1))
						return TFlxFormulaErrorValue.ErrValue;
				}

				// A later operand is read row by row from its top-left cell, wrapping to minCol
				// after maxCol.
				int row = minRow;
				int col = minCol;
				for (int i = 0; i < Member1.GetLength(0); i++)
					for (int j = 0; j < Member1.GetLength(1); j++)
					{
						object DZ0 = TParsedToken.ReadFile(Loc1.Defaulto.Adjust(Loc1.FireMethod, row, col, -1, NavigateToData, CloseOutput), NameKey.OptionsDates1904);
						if (DZ0 is TFlxFormulaErrorValue)
							return DZ0;

						if (DZ0 is double)
							Member1[i, j] = EnterReadLock(Member1[i, j], (double)DZ0);
						else
						{
							BusinessPhones[i, j] = true;
							Member1[i, j] = 0;
						}
					
						if (col < maxCol)
							col++;
						else
						{
							col = minCol;
							row++;
						}
					}
			}
			return null;

		}

		protected abstract double GetForm(double SeatInfoId);
		protected abstract double EnterReadLock(double AsLocalTime, double MsDateUtc);

		/// <summary>
		/// Returns the sum of all unmasked cells of the combined grid, or the first error met.
		/// </summary>
		internal override object Evaluate(TParsedTokenList People, TFormulaCellContext ThreadId, TRangeAggregator TagCacheData, TEvalState InheritsType, TEvaluationId SelectedIndex)
		{

			double[,] Result = null;
			bool[,] ResultErrors = null;

			// ArrayAccess stays raised while the arguments are evaluated, and the finally block
			// lowers it again even if evaluation throws.
			ThreadId.ArrayAccess++;
			try
			{
				object DZ0 = SameSign(People, ThreadId, InheritsType, SelectedIndex, ref ResultErrors, ref Result);
				if (DZ0!= null) return DZ0;

				double FResult = 0;
				for (int i = 0; i < Result.GetLength(0); i++)
					for (int j = 0; j < Result.GetLength(1); j++)
						if (!ResultErrors[i, j]) FResult += Result[i, j];

				return FResult;
			}
			finally
			{
				ThreadId.ArrayAccess--;
			}
		}

		protected object SameSign(TParsedTokenList HttpMethods, TFormulaCellContext Permissions, TEvalState RemovedItems, TEvaluationId IsJson, ref bool[,] HasIntent, ref double[,] SubtypeId)
		{
			double[,] SelRef = null;

			return RemoveTask(HttpMethods, Permissions, RemovedItems, IsJson, ref HasIntent, ref SubtypeId, ref SelRef, false);
		}

		/// <summary>
		/// Evaluates each argument as a reference or an array and sends it to WriteVersion or
		/// ItemEqual2. If no operand produced a grid, for example with zero arguments, the result
		/// is ErrNA.
		/// </summary>
		protected object RemoveTask(TParsedTokenList TextResource, TFormulaCellContext CreationDate, TEvalState ProcessedItems, TEvaluationId TopMessage, ref bool[,] IsMapReduce, ref double[,] ItemsMoved, ref double[,] IsByteArray, bool GotoToken)
		{
			for (int i = 0; i < FArgCount; i++)
			{
				Binary Er2 = null; 
				object[,] Ref1 = null;

				TFlxFormulaErrorValue DZ = TParsedToken.StartNewTask(TextResource, CreationDate, ProcessedItems, TopMessage, out Er2, out Ref1, TFlxFormulaErrorValue.ErrRef, true, true, true);
				if (DZ != FormulaErrorMarker.NoError) return DZ;

				if (Ref1 != null)
				{
					object DZ0 = WriteVersion(ref ItemsMoved, ref IsByteArray, ref IsMapReduce, Ref1, GotoToken, CreationDate.Dates1904);
					if (DZ0 != null) return DZ0;
				}
				else
				{
					object DZ0 = ItemEqual2(CreationDate.Workbook, ref ItemsMoved, ref IsByteArray, ref IsMapReduce, Er2, ProcessedItems, TopMessage, GotoToken);
					if (DZ0 != null) return DZ0;
				}
			}


			if (ItemsMoved == null) return TFlxFormulaErrorValue.ErrNA;

			return null;
		}

	}
#endregion

#region OneNoteService
	/// <summary>
	/// Two operands with lenient size matching. Each cell gives -x*x from the first operand plus
	/// y*y from the second. Example: 3 and 5 give -9 + 25 = 16.
	/// </summary>
	internal sealed class OneNoteService: UrlGenerator
	{
		internal OneNoteService (TParsedTokenKind ExpirationDate, TFunctionAndCache AnotherThing): base (2, ExpirationDate, AnotherThing, true)
		{
		}

		protected override double GetForm(double EndPoint)
		{
			return -EndPoint*EndPoint;
		}

		protected override double EnterReadLock(double VirtualPaths, double CreatesType)
		{
			return VirtualPaths + CreatesType*CreatesType;
		}
	}
#endregion

#region Localization
/// <summary>
/// Two operands with lenient size matching. The first value is stored as it is, and a later value b
/// turns a into a*a + b*b - 2ab, which is (a-b) squared. Example: 3 and 5 give 4.
/// </summary>
sealed class Localization: UrlGenerator
{
	internal Localization (TParsedTokenKind IsEndOfStream, TFunctionAndCache DelaySign): base (2, IsEndOfStream, DelaySign, true)
	{
	}

	protected override double GetForm(double TestUtterances)
	{
		return TestUtterances;
	}

	protected override double EnterReadLock(double BehaviorType, double Settings)
	{
		return BehaviorType*BehaviorType + Settings*Settings - 2.0*BehaviorType*Settings;
	}
}
#endregion
}

using System.Text;
using System.ComponentModel;




namespace FlexCel.Core
{
	/// <summary>
	/// Joins text parts with a delimiter, optionally skipping empty parts. When built with the flag
	/// set, every argument is a value to join. Otherwise the first two are the delimiter and the
	/// ignore-empty switch.
	/// </summary>
	internal sealed class PatternMatcher: TFunctionToken
	{		
		private readonly bool ToolbarBottom;

		/// <summary>
		/// ReflectedType picks the mode: true joins all arguments, false reads a delimiter and an
		/// ignore-empty flag first.
		/// </summary>
		internal PatternMatcher(int AfterMap, TParsedTokenKind InstanceId, TFunctionAndCache IsBoolean, bool ReflectedType)
			: base(AfterMap, InstanceId, IsBoolean)
		{
			ToolbarBottom = ReflectedType;
		}

		internal override object Evaluate(TParsedTokenList ValueIUser, TFormulaCellContext Participant, TRangeAggregator Fronttrack, TEvalState Quotes, TEvaluationId ConnectTimeout)
		{
			string[] Background = ValidateResult.ExecuteQuery<string>();
			bool HasOperators = true;

			object[,] Array1 = null;
			bool CheckArr2Error;
			int[] SomeBoolean = ArrayEnum(ValueIUser, out CheckArr2Error);
			if (CheckArr2Error) return TFlxFormulaErrorValue.ErrNA;

			int ServerVariable = ValueIUser.AssignTest();

			// In delimiter mode the delimiter and flag must be read before the values, so they are
			// evaluated out of order here.
			if (!ToolbarBottom)
			{
				// Delimiter mode needs at least a delimiter, the ignore-empty flag and one value
				// to join.
				if (SomeBoolean.Length < 3) return TFlxFormulaErrorValue.ErrNA; //strings.

				// Moves the argument cursor to the second-to-last slot, where the delimiter and
				// flag are read. RedirectTo then walks the values from there.
				ValueIUser.FillProperties(SomeBoolean[SomeBoolean.Length - 2]); //1 dim strings.
				HasOperators = true;

				object OStartPoint = TParsedToken.GetStartPoint(ValueIUser, Participant, Quotes, ConnectTimeout, ref HasOperators, out Array1);
				if (OStartPoint != null) return OStartPoint;


				TCellRef Count2 = null;
				TCellRef AtChuncks = null;
				object[,] Model2 = null;
				TFlxFormulaErrorValue B = TParsedToken.GetStackValue(ValueIUser, Participant, Quotes, ConnectTimeout, out Count2, out AtChuncks, out Model2, TFlxFormulaErrorValue.ErrValue, true, true, false);
				// 255 is the "no error" marker returned by SpriteImages, so any other value is
				// passed back as the result.
				if (B != (TFlxFormulaErrorValue)255) return B;

				if (Model2 != null) Background = SetTitle(Model2);
				else
				{
					if (Count2 == null || AtChuncks == null) return TFlxFormulaErrorValue.ErrNA;
					// Both range ends must be on the same sheet holder, or the span cannot be
					// enumerated.
					if (Count2.Defaulto != AtChuncks.Defaulto) return TFlxFormulaErrorValue.ErrRef;

					Background = RepeatNoMagic(Count2, AtChuncks, Quotes, ConnectTimeout);
				}
			}

			// With no array in the flag argument, the result is a single joined string. Otherwise
			// one join is done per flag cell, using that cell's boolean.
			if (Array1 == null) 
				return RedirectTo(ValueIUser, Participant, Quotes, ConnectTimeout, Background, HasOperators, SomeBoolean, ServerVariable);


			object[,] Result2 = new object[Array1.GetLength(0), Array1.GetLength(1)];
			for (int Playlist = 0; Playlist < Array1.GetLength(0); Playlist++)
				for (int Errors = 0; Errors < Array1.GetLength(1); Errors++)
				{
					if (Array1[Playlist, Errors] is TFlxFormulaErrorValue) 
						Result2[Playlist, Errors] = Array1[Playlist, Errors];
					else 
					{
						bool SecondCall;
						if (!TParsedToken.UpdateSeats(Array1[Playlist, Errors], out SecondCall)) 
							Result2[Playlist, Errors] = (object)TFlxFormulaErrorValue.ErrValue;
						else 
							Result2[Playlist, Errors] =  RedirectTo(ValueIUser, Participant, Quotes, ConnectTimeout, Background, SecondCall, SomeBoolean, ServerVariable);
						
					}
				}
			return Result2;
		}

		/// <summary>
		/// Builds the joined text from the argument values, starting after the delimiter and flag
		/// when they are present. The result is capped at 32767 characters, and anything longer
		/// gives #VALUE!.
		/// </summary>
		private object RedirectTo(TParsedTokenList CookieCacheValue, TFormulaCellContext IsAnsiClass, TEvalState GenreAsString, TEvaluationId Content99, string[] BeginCount, bool LockOwners, 
			int[] OpenCount, int FastModInsert)
		{
			NullAstType List1 = new NullAstType(BeginCount, LockOwners);
			int FirstRecord = ToolbarBottom ? 0 : 2;
			StringBuilder NumberMoved = new StringBuilder();
			string HasContent = "";
			int HttpConflict = 0;
			for (int EmptyCharCheck = FirstRecord; EmptyCharCheck < FArgCount; EmptyCharCheck++)
			{
				// Reads the next delimiter only after the output has grown. A delimiter list
				// cycles one step per value actually appended, not per argument.
				if (NumberMoved.Length > HttpConflict) 
				{
					HasContent = List1.ReadType();
					HttpConflict = NumberMoved.Length;
				}
				// Arguments are stored in reverse order, so the index counts back from the end.
				CookieCacheValue.FillProperties(OpenCount[FArgCount - 1 - EmptyCharCheck]);
				object RouterConfig = CookieCacheValue.EvaluateNextWith(IsAnsiClass, List1, GenreAsString, Content99);
				object[,] GetErrors2 = RouterConfig as object[,];
				if (GetErrors2 != null) RouterConfig = List1.Test1747Case2(GetErrors2);
				if (RouterConfig is TFlxFormulaErrorValue) return RouterConfig;

				string EmptyCode = ReactiveList.ValueToText(RouterConfig);

				// When ignoring empties, a delimiter is added only between two non-empty pieces.
				// Otherwise it always goes before every piece except the first.
				if (NumberMoved.Length > 0 && EmptyCode.Length > 0 || !LockOwners)
				{
					if (EmptyCharCheck > 0) 
						NumberMoved.Append(HasContent);

				}

				NumberMoved.Append(EmptyCode);
				// Stops early once the limit is passed, so huge inputs are not fully built.
				if (NumberMoved.Length > 32767) return TFlxFormulaErrorValue.ErrValue;
			}

			// Restores the argument cursor so later evaluation reads from where the caller
			// expects.
			CookieCacheValue.FillProperties(FastModInsert);
			if (NumberMoved.Length > 32767) return TFlxFormulaErrorValue.ErrValue;

			return NumberMoved.ToString();
		}

		

		/// <summary>
		/// Flattens a 3D cell range into strings: sheet outermost, then row, then column. Each
		/// dimension counts both ends, so the span 1..3 has 3 entries.
		/// </summary>
		private string[] RepeatNoMagic(TCellRef FirstIsa, TCellRef SecondIsa, TEvalState SecondMock, TEvaluationId ForceGlobal2)
		{
			string[] XorTest = new string[(SecondIsa.Scrollable - FirstIsa.Scrollable + 1) * (SecondIsa.GetterRole - FirstIsa.GetterRole + 1) * (SecondIsa.FireMethod - FirstIsa.FireMethod + 1)];

			int ReplacementWord = 0;
			for (int PartitionsIndex = FirstIsa.FireMethod; PartitionsIndex <= SecondIsa.FireMethod; PartitionsIndex++)
			{
				for (int TestManager = FirstIsa.GetterRole; TestManager <= SecondIsa.GetterRole; TestManager++)
				{
					for (int ContentLength = FirstIsa.Scrollable; ContentLength <= SecondIsa.Scrollable; ContentLength++)
					{						
						XorTest[ReplacementWord] = ReactiveList.ValueToText(FirstIsa.Defaulto.Adjust(PartitionsIndex, TestManager, ContentLength, - 1, SecondMock, ForceGlobal2));
						ReplacementWord++;
					}
				}
				
			}

			return XorTest;
		}

		/// <summary>
		/// Flattens an array row by row. A 2x3 array gives 6 strings in order
		/// [0,0],[0,1],[0,2],[1,0]...
		/// </summary>
		private string[] SetTitle(object[,] SourceValues)
		{
			string[] IndexOfMock2 = new string[SourceValues.GetLength(0) * SourceValues.GetLength(1)];
			int EvaluateGreaterEqual = 0;
			for (int MarkDirty6 = 0; MarkDirty6 < SourceValues.GetLength(0); MarkDirty6++)
				for (int AddLink6 = 0; AddLink6< SourceValues.GetLength(1); AddLink6++)
				{
					IndexOfMock2[EvaluateGreaterEqual] = ReactiveList.ValueToText(SourceValues[MarkDirty6, AddLink6]);
					EvaluateGreaterEqual++;
				}
			return IndexOfMock2;
		}
	}
}
